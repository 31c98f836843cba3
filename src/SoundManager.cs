/*
 * Plays game audio through one shared component: a looping music source whose volume eases toward
 * a target each frame, and effects that each get their own AudioSource on the same GameObject.
 * Every effect is tracked in a dictionary under its clip name plus a comma and a running counter,
 * so several copies of one clip can play at once. StopSound and FadeOutSound look up the copy with
 * the lowest counter for a name, the oldest still tracked, and end it; non-looping copies remove
 * themselves once their playing time has passed. Awake must run before any effect call, since it
 * creates the dictionary and publishes Instance.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using ZENVEFEN;

   public class SoundManager : MonoBehaviour
   {
      
		/// <summary>
		/// Set by the first SoundManager to wake, so Instance returns null until some Awake has
		/// run.
		/// </summary>
		private static SoundManager referance = null;
		public static SoundManager Instance { get{ return referance; } }
	   
		void Awake()
		{
			if (referance == null)
			{
				dictionaryAudios = new Dictionary<string, AudioSource>(); ;
				referance = this;
			}
			else
			{
				// Removes only this component, not its GameObject, so a duplicate leaves the first
				// instance in charge.
				DestroyImmediate(this);
			}
		}
	   
		Dictionary<string, AudioSource> dictionaryAudios;
		AudioSource musicAudioSource;
	   
		void Start()
		{
			musicAudioSource = gameObject.AddComponent<AudioSource>();
			musicAudioSource.loop = true;
			musicAudioSource.clip = Music.Load ("MainTheme");
		}
	   
		/// <summary>
		/// Static and never reset, so each PlaySound call in a session yields a distinct key
		/// suffix, even across instances.
		/// </summary>
		static int counter = 0;
	    
		/// <summary>
		/// Volume the music eases toward; SetMusicVolume only changes this value and Update does
		/// the actual change.
		/// </summary>
		float _targetMusicVolume = .5f;
	   
		void Update()
		{
        	if(musicAudioSource != null && !Mathf.Approximately(_targetMusicVolume,musicAudioSource.volume))
        	{
            	// Moves at most 0.5 volume units per second, so going from 0.5 to 0 takes about
            	// one second.
            	musicAudioSource.volume = Mathf.MoveTowards(musicAudioSource.volume, _targetMusicVolume,Time.deltaTime*0.5f);
        	}
		}


        public void PlayMusic(string musicName)
        {
			#pragma warning disable 0219
			AudioClip selectedMusic = Music.Load (musicName);
			#pragma warning restore 0219

			// With music disallowed the call does nothing, and whatever the music source is doing
			// carries on.
			if(Settings.allowMusic){
				// Same clip: resume only if stopped, so a track already playing is not restarted
				// from its beginning.
				if(musicAudioSource.clip == selectedMusic){
		         	 if(!musicAudioSource.isPlaying)
		              { 
		                  musicAudioSource.Play();
		              }
		        }
		        else 
		        {
		              musicAudioSource.Stop();
		              musicAudioSource.clip = selectedMusic;
		              musicAudioSource.Play();
		         }
	        }
        }
        
        public void StopMusic()
        {
            musicAudioSource.Stop();
        }
		
		 /// <summary>
		 /// Adds a new AudioSource on every call and returns the clip length in seconds at normal
		 /// pitch, not scaled by pitch.
		 /// </summary>
		 public float PlaySound(string clipName, bool looping = false, float pitch = 1.0f)
	      {
	         counter++;
	         string tmpClipName = clipName;
	      
	         // Key example: if this is the third PlaySound call overall and the name is "Horn",
	         // the key is "Horn,3"; the counter is shared by all clip names.
	         clipName += ","+counter;
	         
	         AudioSource source = gameObject.AddComponent<AudioSource>();
	      
	         source.clip = SFX.Load(tmpClipName);
	         
	         source.pitch = pitch;
	      
	         // Looping sounds are never removed automatically; they stay tracked until StopSound
	         // or FadeOutSound ends them.
	         if (looping){
	            source.loop = true;
	         }else{
	            StartCoroutine (StopFinishedSoundRoutine(clipName, source));
	         }
	      
	         // The counter suffix keeps keys unique, so Add does not meet an existing key.
	         dictionaryAudios.Add(clipName, source);
	      
			 if(Application.isEditor){
		         Debug.Log ("Play: "+clipName);
			 }
	      
	         source.Play();
	      	
	      	return source.clip.length;
	      }	

	     /// <summary>
	     /// After the clip has played at its pitch, stops this sound if its key is still tracked; a
	     /// sound already stopped or faded is left alone.
	     /// </summary>
	     IEnumerator StopFinishedSoundRoutine(string clipName, AudioSource source){
	         // Playing time is length divided by pitch: a 2-second clip at pitch 2 is stopped
	         // after 1 second.
	         yield return new WaitForSeconds(source.clip.length / source.pitch);
	      
	         if(dictionaryAudios.ContainsKey(clipName)){
	            source.Stop();
	            Destroy(source);
	            dictionaryAudios.Remove(clipName);
	         }
	      
	      }
	      
	      public void FadeOutSound(string clipName){
	         // A negative count means no tracked copy of this name, or some key without a comma
	         // was met during the search.
	         int lowestCount = GetLowestCount (clipName);
	         
	         if(lowestCount < 0){return;}
	      
	         clipName += ","+lowestCount;
	         
	         // The key is present because GetLowestCount built the count from the dictionary's own
	         // keys.
	         AudioSource audioSourceTmp = dictionaryAudios[clipName];
	      
	         if(audioSourceTmp != null){
	            StartCoroutine (FadeOutSoundRoutine(clipName, audioSourceTmp));
	         }
		     if(Application.isEditor){
		         Debug.Log ("Start FadeOut: "+clipName);
			 }
	      }
	      
	      IEnumerator FadeOutSoundRoutine(string clipName, AudioSource audioSource){
	         // Lowers volume by up to 1 per second, so a source at full volume fades in about one
	         // second; the null check ends the loop if the source was destroyed elsewhere, such as
	         // by StopFinishedSoundRoutine.
	         while (audioSource != null && audioSource.volume > 0.0f)
	         {
	            audioSource.volume = Mathf.MoveTowards (audioSource.volume, 0, Time.deltaTime);
	            yield return null;
	         }
	         
	         if (audioSource != null){
	            audioSource.Stop ();
	            Destroy (audioSource);
	         }
	         
	         // Removing the key here makes a pending StopFinishedSoundRoutine skip this sound;
	         // removing a key that is already gone does nothing.
	         dictionaryAudios.Remove (clipName);
		     if(Application.isEditor){
		         Debug.Log ("End FadeOut: "+clipName);
			 }
	      }
	      
	      /// <summary>
	      /// Returns the smallest counter among keys whose part before the comma equals clipName,
	      /// or -1 if none match; with "Horn,3", "Horn,7" and "Beep,5" tracked, asking for "Horn"
	      /// gives 3.
	      /// </summary>
	      int GetLowestCount(string clipName){
	         int lowestCount = 0;
	         bool countSet = false;
	      
	         foreach(KeyValuePair<string, AudioSource> entry in dictionaryAudios)
	         {
	            string keyName = entry.Key;
	            // Assumes clip names hold no comma, since the second part after splitting is
	            // parsed as the counter.
	            string[] splitstring = keyName.Split(new char[] {','});
	            // Any key without a comma ends the whole search with -1, even if a later key would
	            // match.
	            if(splitstring.Length < 2){return -1;}
	            if(splitstring[0] == clipName){
	               int count = int.Parse(splitstring[1]);
	               if(!countSet){
	                  lowestCount = count;
	                  countSet = true;
	               }else if(count < lowestCount){
	                  lowestCount = count;
	               }
	            }
	         }
	      
	         if(!countSet){lowestCount = -1;}

	         return lowestCount;
	      }

	      public void StopSound (string clipName)
	      {
	         // Like FadeOutSound it targets the oldest tracked copy; newer copies of the same clip
	         // keep playing.
	         int lowestCount = GetLowestCount (clipName);
	         
	         if(lowestCount < 0){return;}
	         
	         clipName += ","+lowestCount;
	         
	         AudioSource audioSourceTmp = dictionaryAudios[clipName];
	         
	         
	         if(audioSourceTmp != null){
	            audioSourceTmp.Stop();
	            Destroy (audioSourceTmp);
	         }
	         
	         dictionaryAudios.Remove(clipName);
		     if(Application.isEditor){
		         Debug.Log ("Stop: "+clipName);
		 	}
	      }

	      
	      /// <summary>
	      /// Plays a one-shot clip at the world origin through Unity's temporary source; it is not
	      /// tracked, so StopSound and FadeOutSound cannot reach it.
	      /// </summary>
	      public void PlaySoundAtPoint(String clipName, float _volume=1.0f) {
	         if (clipName != null)
	            AudioSource.PlayClipAtPoint(SFX.Load(clipName), Vector3.zero, _volume);
	         else
	            Debug.LogWarning("Zenvotia: Could not find AudioClip with key: " + clipName);
	      }
	      
	      public void SetMusicVolume(float volume){
	       _targetMusicVolume = volume;
	      }
	}
