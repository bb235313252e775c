/*
 * Writes the tint color into the renderer's _Tint shader property through a MaterialPropertyBlock.
 * It does this once when first enabled, and again every LateUpdate while dynamic is set, and it
 * also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShaderBuddySpriteTint : MonoBehaviour {

	public bool dynamic;

    public Color tint;

    private Renderer _renderer;
	private int _shadowTintPropertyId;

	private MaterialPropertyBlock _materialPropertyBlock;

	void OnEnable()
	{
		if (_renderer == null)
		{
			_renderer = GetComponent<Renderer>();
			_shadowTintPropertyId = Shader.PropertyToID
            (
				"_Tint"
            );

			_materialPropertyBlock = new MaterialPropertyBlock();

			UpdatePropertBlock();
		}
	}
	
	// Update is called once per frame
	void LateUpdate () {
	
		if (dynamic && _renderer != null)
		{
            UpdatePropertBlock();
        }
    }

    void UpdatePropertBlock()
    {
        // Clearing the block and then reading the renderer's own block keeps its other
        // per-renderer values while the tint is replaced.
        _materialPropertyBlock.Clear();
        _renderer.GetPropertyBlock(_materialPropertyBlock);
        _materialPropertyBlock.SetColor(_shadowTintPropertyId, tint);
        _renderer.SetPropertyBlock(_materialPropertyBlock);
    }
}
