/*
 * Plays per-car engine loops on four audio channels during a race. Other code calls the Play*Sound
 * methods to set each car's speed state. A per-car coroutine started at countdown polls that state
 * each frame and swaps the channel's clip when it changes. The coroutine stops when the race
 * completes or that car finishes, ending with a one-shot deceleration sound.
 */
using UnityEngine;
using System.Collections;
using ZENVEFEN;

public class RacingSoundManager : MonoBehaviour {

    /// <summary>
    /// None is the state every channel resets to, so the first real state a car reports counts as a
    /// change and starts a clip.
    /// </summary>
    public enum SpeedState {
        Accel,
        Decel,
        Max,
        None,
    }

    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it is null before Start runs and after
    /// destruction.
    /// </summary>
    public static RacingSoundManager instance = null;

    private AudioSource[] channels;
    private SpeedState[] states;
    private AudioClip accelClip, maxClip, decelClip;
    /// <summary>
    /// The four finished flags map to players 1 to 4 and are cleared at each countdown start.
    /// </summary>
    private bool raceInProgress, player1Finished, player2Finished, player3Finished, player4Finished;

    private void Start() {
        instance = this;

        // Must be allocated before CreateChannels, which writes states[i] in its loop.
        states = new SpeedState[4];
        accelClip = ZENVEFEN.SFX.Load("Raceing/Racing_car_accel");
        decelClip = ZENVEFEN.SFX.Load("Raceing/Racing_car_decel");
        maxClip = ZENVEFEN.SFX.Load("Raceing/Racing_car_max");
        
        CreateChannels();
        // Subscribes to race events here and unsubscribes in OnDestroy, so the countdown event
        // drives the start of every engine coroutine.
        RaceManager.instance.onRacingEvent += OnRacingEvent;
    }
    
    private void CreateChannels() {
        channels = new AudioSource[4];
        
        for(int i=0; i<4; i++) {
            channels[i] = gameObject.AddComponent<AudioSource>();
            channels[i].playOnAwake = false;
            states[i] = SpeedState.None;
        }
    }
    
    public void OnRacingEvent(RacingEvent raceEvent) {
        switch(raceEvent) {
            case RacingEvent.CountDownStarted:
                raceInProgress = true;
                player1Finished = false;
                player2Finished = false;
                player3Finished = false;
                player4Finished = false;
                // Resets each state to None before starting its coroutine, so a car stays silent
                // until it reports a speed state.
                for(int i=0; i<4; i++) {
                    states[i] = SpeedState.None;
                    StartCoroutine(EngineSoundRoutine(i));
                }
                break;
            case RacingEvent.RaceCompleted:
                raceInProgress = false;
                break;
        }
    }
        
    /// <summary>
    /// Takes 1-based player ids, and any other value is ignored. PlayerFinished reads the same
    /// flags with 0-based channel indexes, so player 1 is channel 0.
    /// </summary>
    public void OnPlayerFinishedRace(int playerId) {
        switch(playerId) {
            case 1: player1Finished = true; break;
            case 2: player2Finished = true; break;
            case 3: player3Finished = true; break;
            case 4: player4Finished = true; break;
        }
    }
    
    private bool PlayerFinished(int id) {
        switch(id) {
            case 0: return player1Finished;
            case 1: return player2Finished;
            case 2: return player3Finished;
            case 3: return player4Finished;
            default: return false;
        }
    }
    
    public void PlayAccelerationSound(int id) {
        states[id] = SpeedState.Accel;
    }
    
    public void PlayDecelerationSound(int id) {
        states[id] = SpeedState.Decel;
    }
    
    public void PlayMaxSound(int id) {
        states[id] = SpeedState.Max;
    }
    
    /// <summary>
    /// Compares with the last played state so a clip restarts only on a change, not every frame.
    /// For example, Accel, Accel, then Max plays accel once and then max. The loop exits one frame
    /// after raceInProgress turns false or the car finishes.
    /// </summary>
    private IEnumerator EngineSoundRoutine(int id) {
        SpeedState lastSpeedState = SpeedState.None;
        while(raceInProgress && !PlayerFinished(id)) {
            if(states[id] != lastSpeedState) {
                PlaySoundOnChannel(states[id], id);
                lastSpeedState = states[id];
            }
            yield return null;
        }
        StopSoundOnChannel(id);
    }
    
    /// <summary>
    /// A None state matches no case, so Play runs again on the channel's current clip.
    /// </summary>
    private void PlaySoundOnChannel(SpeedState state, int channelIndex) {
        channels[channelIndex].Stop();
        switch(state) {
            case SpeedState.Accel:
                channels[channelIndex].clip = accelClip;
                channels[channelIndex].loop = true;
                break;
            case SpeedState.Decel:
                channels[channelIndex].clip = decelClip;
                // Deceleration is not looped, so it plays once and then the channel falls silent.
                channels[channelIndex].loop = false;
                break;
            case SpeedState.Max:
                channels[channelIndex].clip = maxClip;
                channels[channelIndex].loop = true;
                break;
        }
        channels[channelIndex].Play();
    }
    
    private void StopSoundOnChannel(int channelIndex) {
        // Only a channel that is still sounding, and not already decelerating, gets the wind-down
        // sound. A silent channel or one already on decel is left alone.
        if(channels[channelIndex].isPlaying && channels[channelIndex].clip != decelClip) {
            channels[channelIndex].Stop();
            channels[channelIndex].loop = false;
            channels[channelIndex].clip = decelClip;
            channels[channelIndex].Play();
        }
    }
    
    private void OnDestroy() {
        if(RaceManager.instance != null) {
            RaceManager.instance.onRacingEvent -= OnRacingEvent;
        }
        instance = null;
    }
}
