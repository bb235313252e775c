/*
 * Plays the booth's music only while in play mode, checking at start and again on each game state
 * switch until the booth is destroyed.
 */
using UnityEngine;

public class FunParkBooth : MonoBehaviour
{
    public AudioSource funPatkBoothMusicSource;
    
    private void Start()
    {
        // The isPlaying check avoids restarting a track that is already running.
        if( GameController.InPlayMode && !funPatkBoothMusicSource.isPlaying )
        {
            funPatkBoothMusicSource.Play();
        }
                    
        GameEventManager.onSwitchedGameStateEvent += OnSwitchedGameStateEvent;
    }

    private void OnSwitchedGameStateEvent( GameState oldState, GameState newState )
    {
        if( GameController.InPlayMode )
        {
            if( !funPatkBoothMusicSource.isPlaying )
            {
                funPatkBoothMusicSource.Play();
            }
        }
        else
        {
            funPatkBoothMusicSource.Stop();
        }
    }

    private void OnDestroy()
    {
        // Unsubscribing keeps the static event from calling into a destroyed booth.
        GameEventManager.onSwitchedGameStateEvent -= OnSwitchedGameStateEvent;
        funPatkBoothMusicSource.Stop();
    }
}
