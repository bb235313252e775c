/*
 * Applies the tint colour to this object's renderer through a material property block on the
 * shader's _Tint property, leaving the shared material unchanged; with ExecuteInEditMode it also
 * runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShaderBuddyTint : MonoBehaviour {

	public bool dynamic;
	public Color tint;

    private Renderer _renderer;
    private int _shadowTintPropertyId;

    private MaterialPropertyBlock _materialPropertyBlock;

	void OnEnable()
	{
		// Setup runs only once. Later enables do not reapply the tint, and it is reapplied each
		// frame only when dynamic is set.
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

	void Update()
	{
		if (dynamic)
		{
			UpdatePropertBlock();
		}
	}

    void UpdatePropertBlock()
    {
        if (_materialPropertyBlock != null)
        {
            _materialPropertyBlock.Clear();
            _materialPropertyBlock.SetColor(_shadowTintPropertyId, tint);

            if (_renderer != null)
            {
                _renderer.SetPropertyBlock(_materialPropertyBlock);
            }
        }
    }
}
