/*
 * Static helpers that pick a sound at random from a fixed list of clip paths and hand it to
 * SoundManager.Instance.PlaySoundAtPoint, which plays it once at the world origin. Each method
 * draws an index with Unity's integer Random.Range, whose upper bound is excluded, and maps every
 * possible index to a path, so the path passed on is never null or empty. The customer methods
 * first choose a clip folder by voice type, then draw within that folder. All methods are static,
 * so no instance of the component is needed, but SoundManager.Instance must already be set or the
 * call fails with a null reference.
 */
using UnityEngine;

namespace ZENVEFEN
{
	public class SoundCollective : MonoBehaviour
	{
		/// <summary>
		/// Numeric values match the int customerType taken by the customer methods; casting a
		/// member gives 1 to 4, and any other int selects no branch and plays nothing.
		/// </summary>
		public enum customerVoiceType{
			Male1=1,
			Male2=2,
			Female1=3,
			Female2=4
		}
		public static void PlayRandomCarCrashAtPoint(){
			// Range(1,7) yields 1 to 6, one value per crash clip, so each of the six is equally
			// likely.
			int soundClip = Random.Range(1,7);

			string randomSound = null;

			// The if-else chain maps each draw to exactly one path; a draw of 4, for example,
			// selects Krasch_4.
			if(soundClip == 1){
				randomSound = "Raceing/Krasch_1";
			}else if(soundClip == 2){
				randomSound = "Raceing/Krasch_2";
			}else if(soundClip == 3){
				randomSound = "Raceing/Krasch_3";
			}else if(soundClip == 4){
				randomSound = "Raceing/Krasch_4";
			}else if(soundClip == 5){
				randomSound = "Raceing/Krasch_5";
			}else if(soundClip == 6){
				randomSound = "Raceing/Krasch_6";
			}


			// Plays at full volume; every draw has set randomSound, so the warning path for a null
			// name in PlaySoundAtPoint is not reached.
			SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
		}

		public static void PlayRandomSpongeAtPoint(){
			// Range(1,3) yields only 1 or 2, an even choice between the two clips.
			int soundClip = Random.Range(1,3);

			string randomSound = null;

			if(soundClip == 1){
				randomSound = "Tvatta/Sponge_1";
			}else if(soundClip == 2){
				randomSound = "Tvatta/Sponge_2";
			}
			

			SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
		}

		public static void PlayRandomColorSelectAtPoint(){
			// Three clips, so the bound is 4, giving the values 1, 2 and 3.
			int soundClip = Random.Range(1,4);

			string randomSound = null;

			if(soundClip == 1){
				randomSound = "Mala/Plums_valja_farg_1";
			}else if(soundClip == 2){
				randomSound = "Mala/Plums_valja_farg_2";
			}else if(soundClip == 3){
				randomSound = "Mala/Plums_valja_farg_3";
			}
			
			
			SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
		}

		public static void PlayRandomSpraySelectAtPoint(){
			// Same three-way draw as the colour select, over the spray clips.
			int soundClip = Random.Range(1,4);
			
			string randomSound = null;
			
			if(soundClip == 1){
				randomSound = "Mala/Valja_spray_1";
			}else if(soundClip == 2){
				randomSound = "Mala/Valja_spray_2";
			}else if(soundClip == 3){
				randomSound = "Mala/Valja_spray_3";
			}
			
			
			SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
		}
		
		public static void PlayRandomPlopAtPoint(){
			// Three-way draw over the pop clips in the Allmant folder.
			int soundClip = Random.Range(1,4);
			
			string randomSound = null;
			
			if(soundClip == 1){
				randomSound = "Allmant/Ta_tag_pop_1";
			}else if(soundClip == 2){
				randomSound = "Allmant/Ta_tag_pop_2";
			}else if(soundClip == 3){
				randomSound = "Allmant/Ta_tag_pop_3";
			}
			
			
			SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
		}

		public static void PlayRandomPartDropAtPoint(){
			// Range(1,5) gives 1 to 4, matching the four part clips; the first path has no numeric
			// suffix.
			int soundClip = Random.Range(1,5);
			
			string randomSound = null;
			
			if(soundClip == 1){
				randomSound = "BytaDelar/Fasta_nya_delar";
			}else if(soundClip == 2){
				randomSound = "BytaDelar/Fasta_nya_delar_2";
			}else if(soundClip == 3){
				randomSound = "BytaDelar/Fasta_nya_delar_3";
			}else if(soundClip == 4){
				randomSound = "BytaDelar/Fasta_nya_delar_4";
			}
			
			
			SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
		}

		/// <summary>
		/// Unlike the other helpers, takes the playback volume from the caller and passes it
		/// straight through.
		/// </summary>
		public static void PlayRandomCustomerWaitingAtPoint(float volume){
			// Eight equally likely clips drawn from two folders: values 1 to 3 pick an Allmant
			// clip and 4 to 8 a Tutor clip, so a Tutor clip comes up five times in eight.
			int soundClip = Random.Range(1,9);
			
			string randomSound = null;
			
			if(soundClip == 1){
				randomSound = "Allmant/Dorrklocka_1";
			}else if(soundClip == 2){
				randomSound = "Allmant/Dorrklocka_2";
			}else if(soundClip == 3){
				randomSound = "Allmant/Dorrklocka_3";
			}else if(soundClip == 4){
				randomSound = "Tutor/Tuta_A_2";
			}else if(soundClip == 5){
				randomSound = "Tutor/Tuta_E_1";
			}else if(soundClip == 6){
				randomSound = "Tutor/Tuta_F";
			}else if(soundClip == 7){
				randomSound = "Tutor/Tuta_G_1";
			}else if(soundClip == 8){
				randomSound = "Tutor/Tuta_G_2";
			}
			
			
			SoundManager.Instance.PlaySoundAtPoint(randomSound, volume);
		}


		/// <summary>
		/// Draws from a set of Tutor clips that does not overlap the ones used by the waiting
		/// sound.
		/// </summary>
		public static void PlayRandomAddOnHornAtPoint(){
			int soundClip = Random.Range(1,4);
			
			string randomSound = null;
			
			if(soundClip == 1){
				randomSound = "Tutor/Tuta_B_1";
			}else if(soundClip == 2){
				randomSound = "Tutor/Tuta_B_2";
			}else if(soundClip == 3){
				randomSound = "Tutor/Tuta_C";
			}
			
			
			SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
		}



//------------------------------------------
//-Customer sounds

		public static void PlayAngryCustomerAtPoint(int customerType){
			// Writes the voice type to the console on every call, before any sound is chosen.
			print ("------"+customerType);
			// The four voice checks are separate ifs rather than else-ifs; since the enum values
			// differ, at most one matches and at most one sound plays.
			if(customerType == (int)customerVoiceType.Male1){
				int soundClip = Random.Range(1,6);
				
				string randomSound = null;
				
				if(soundClip == 1){
					randomSound = "Kunder/Kund1/angry_1";
				}else if(soundClip == 2){
					randomSound = "Kunder/Kund1/angry_2";
				}else if(soundClip == 3){
					randomSound = "Kunder/Kund1/angry_3";
				}else if(soundClip == 4){
					randomSound = "Kunder/Kund1/angry_4";
				}else if(soundClip == 5){
					randomSound = "Kunder/Kund1/angry_5";
				}
				
				
				SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
			}


			// Male2 has four angry clips, so the bound is 5.
			if(customerType == (int)customerVoiceType.Male2){
				int soundClip = Random.Range(1,5);
				
				string randomSound = null;
				
				if(soundClip == 1){
					randomSound = "Kunder/Kund2/angry_1";
				}else if(soundClip == 2){
					randomSound = "Kunder/Kund2/angry_2";
				}else if(soundClip == 3){
					randomSound = "Kunder/Kund2/angry_3";
				}else if(soundClip == 4){
					randomSound = "Kunder/Kund2/angry_4";
				}
				
				
				SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
			}

			
			// Female1 draws over five clips from the Kund3 folder.
			if(customerType == (int)customerVoiceType.Female1){
				int soundClip = Random.Range(1,6);
				
				string randomSound = null;
				
				if(soundClip == 1){
					randomSound = "Kunder/Kund3/angry_1";
				}else if(soundClip == 2){
					randomSound = "Kunder/Kund3/angry_2";
				}else if(soundClip == 3){
					randomSound = "Kunder/Kund3/angry_3";
				}else if(soundClip == 4){
					randomSound = "Kunder/Kund3/angry_4";
				}else if(soundClip == 5){
					randomSound = "Kunder/Kund3/angry_5";
				}
				
				
				SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
			}

			
			// Female2 draws from the Kund3 folder, the same one Female1 uses, but only over its
			// first four angry clips, since Range(1,5) stops at 4.
			if(customerType == (int)customerVoiceType.Female2){
				int soundClip = Random.Range(1,5);
				
				// Starting from string.Empty instead of null makes no difference, since every draw
				// assigns a path.
				string randomSound = string.Empty;
				
				if(soundClip == 1){
					randomSound = "Kunder/Kund3/angry_1";
				}else if(soundClip == 2){
					randomSound = "Kunder/Kund3/angry_2";
				}else if(soundClip == 3){
					randomSound = "Kunder/Kund3/angry_3";
				}else if(soundClip == 4){
					randomSound = "Kunder/Kund3/angry_4";
				}

				
				
				SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
			}
		}
		
		
		
		/// <summary>
		/// Same voice-to-folder mapping as the angry sounds, over the fright clips.
		/// </summary>
		public static void PlayFrightCustomerAtPoint(int customerType){
			if(customerType == (int)customerVoiceType.Male1){
				int soundClip = Random.Range(1,6);
				
				string randomSound = null;
				
				if(soundClip == 1){
					randomSound = "Kunder/Kund1/fright_1";
				}else if(soundClip == 2){
					randomSound = "Kunder/Kund1/fright_2";
				}else if(soundClip == 3){
					randomSound = "Kunder/Kund1/fright_3";
				}else if(soundClip == 4){
					randomSound = "Kunder/Kund1/fright_4";
				}else if(soundClip == 5){
					randomSound = "Kunder/Kund1/fright_5";
				}
				
				
				SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
			}

			// Four fright clips for Male2, drawn with Range(1,5).
			if(customerType == (int)customerVoiceType.Male2){
				int soundClip = Random.Range(1,5);
				
				string randomSound = null;
				
				if(soundClip == 1){
					randomSound = "Kunder/Kund2/fright_1";
				}else if(soundClip == 2){
					randomSound = "Kunder/Kund2/fright_2";
				}else if(soundClip == 3){
					randomSound = "Kunder/Kund2/fright_3";
				}else if(soundClip == 4){
					randomSound = "Kunder/Kund2/fright_4";
				}
				
				
				SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
			}
			
			
			if(customerType == (int)customerVoiceType.Female1){
				int soundClip = Random.Range(1,6);
				
				string randomSound = null;
				
				if(soundClip == 1){
					randomSound = "Kunder/Kund3/fright_1";
				}else if(soundClip == 2){
					randomSound = "Kunder/Kund3/fright_2";
				}else if(soundClip == 3){
					randomSound = "Kunder/Kund3/fright_3";
				}else if(soundClip == 4){
					randomSound = "Kunder/Kund3/fright_4";
				}else if(soundClip == 5){
					randomSound = "Kunder/Kund3/fright_5";
				}
				
				
				SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
			}
			
			
			// Unlike the angry case, Female2 here draws over all five Kund3 fright clips, exactly
			// as Female1 does.
			if(customerType == (int)customerVoiceType.Female2){
				int soundClip = Random.Range(1,6);
				
				string randomSound = string.Empty;
				
				if(soundClip == 1){
					randomSound = "Kunder/Kund3/fright_1";
				}else if(soundClip == 2){
					randomSound = "Kunder/Kund3/fright_2";
				}else if(soundClip == 3){
					randomSound = "Kunder/Kund3/fright_3";
				}else if(soundClip == 4){
					randomSound = "Kunder/Kund3/fright_4";
				}else if(soundClip == 5){
					randomSound = "Kunder/Kund3/fright_5";
				}
				
				
				SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
			}
		}


		/// <summary>
		/// All four voice types draw over five happy clips; Female1 and Female2 both use the Kund3
		/// folder, so they sound alike.
		/// </summary>
		public static void PlayHappyCustomerAtPoint(int customerType){
			if(customerType == (int)customerVoiceType.Male1){
				int soundClip = Random.Range(1,6);
				
				string randomSound = string.Empty;
				
				if(soundClip == 1){
					randomSound = "Kunder/Kund1/happy_1";
				}else if(soundClip == 2){
					randomSound = "Kunder/Kund1/happy_2";
				}else if(soundClip == 3){
					randomSound = "Kunder/Kund1/happy_3";
				}else if(soundClip == 4){
					randomSound = "Kunder/Kund1/happy_4";
				}else if(soundClip == 5){
					randomSound = "Kunder/Kund1/happy_5";
				}
				
				
				SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
			}

			if(customerType == (int)customerVoiceType.Male2){
				int soundClip = Random.Range(1,6);
				
				string randomSound = null;
				
				if(soundClip == 1){
					randomSound = "Kunder/Kund2/happy_1";
				}else if(soundClip == 2){
					randomSound = "Kunder/Kund2/happy_2";
				}else if(soundClip == 3){
					randomSound = "Kunder/Kund2/happy_3";
				}else if(soundClip == 4){
					randomSound = "Kunder/Kund2/happy_4";
				}else if(soundClip == 5){
					randomSound = "Kunder/Kund2/happy_5";
				}
				
				
				SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
			}
			
			
			if(customerType == (int)customerVoiceType.Female1){
				int soundClip = Random.Range(1,6);
				
				string randomSound = null;
				
				if(soundClip == 1){
					randomSound = "Kunder/Kund3/happy_1";
				}else if(soundClip == 2){
					randomSound = "Kunder/Kund3/happy_2";
				}else if(soundClip == 3){
					randomSound = "Kunder/Kund3/happy_3";
				}else if(soundClip == 4){
					randomSound = "Kunder/Kund3/happy_4";
				}else if(soundClip == 5){
					randomSound = "Kunder/Kund3/happy_5";
				}
				
				
				SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
			}
			
			
			if(customerType == (int)customerVoiceType.Female2){
				int soundClip = Random.Range(1,6);
				
				string randomSound = string.Empty;
				
				if(soundClip == 1){
					randomSound = "Kunder/Kund3/happy_1";
				}else if(soundClip == 2){
					randomSound = "Kunder/Kund3/happy_2";
				}else if(soundClip == 3){
					randomSound = "Kunder/Kund3/happy_3";
				}else if(soundClip == 4){
					randomSound = "Kunder/Kund3/happy_4";
				}else if(soundClip == 5){
					randomSound = "Kunder/Kund3/happy_5";
				}
				
				
				SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
			}
		}
		
		
		/// <summary>
		/// Surprised sounds follow the fright pattern: five clips for each voice except Male2,
		/// which has four.
		/// </summary>
		public static void PlaySurprisedCustomerAtPoint(int customerType){
			if(customerType == (int)customerVoiceType.Male1){
				int soundClip = Random.Range(1,6);
				
				string randomSound = null;
				
				if(soundClip == 1){
					randomSound = "Kunder/Kund1/surprised_1";
				}else if(soundClip == 2){
					randomSound = "Kunder/Kund1/surprised_2";
				}else if(soundClip == 3){
					randomSound = "Kunder/Kund1/surprised_3";
				}else if(soundClip == 4){
					randomSound = "Kunder/Kund1/surprised_4";
				}else if(soundClip == 5){
					randomSound = "Kunder/Kund1/surprised_5";
				}
				
				
				SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
			}

			if(customerType == (int)customerVoiceType.Male2){
				int soundClip = Random.Range(1,5);
				
				string randomSound = null;
				
				if(soundClip == 1){
					randomSound = "Kunder/Kund2/surprised_1";
				}else if(soundClip == 2){
					randomSound = "Kunder/Kund2/surprised_2";
				}else if(soundClip == 3){
					randomSound = "Kunder/Kund2/surprised_3";
				}else if(soundClip == 4){
					randomSound = "Kunder/Kund2/surprised_4";
				}
				
				
				SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
			}
			
			
			if(customerType == (int)customerVoiceType.Female1){
				int soundClip = Random.Range(1,6);
				
				string randomSound = null;
				
				if(soundClip == 1){
					randomSound = "Kunder/Kund3/surprised_1";
				}else if(soundClip == 2){
					randomSound = "Kunder/Kund3/surprised_2";
				}else if(soundClip == 3){
					randomSound = "Kunder/Kund3/surprised_3";
				}else if(soundClip == 4){
					randomSound = "Kunder/Kund3/surprised_4";
				}else if(soundClip == 5){
					randomSound = "Kunder/Kund3/surprised_5";
				}
				
				
				SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
			}
			
			
			// Female2 reuses the Kund3 surprised clips with the same five-way draw as Female1.
			if(customerType == (int)customerVoiceType.Female2){
				int soundClip = Random.Range(1,6);
				
				string randomSound = string.Empty;
				
				if(soundClip == 1){
					randomSound = "Kunder/Kund3/surprised_1";
				}else if(soundClip == 2){
					randomSound = "Kunder/Kund3/surprised_2";
				}else if(soundClip == 3){
					randomSound = "Kunder/Kund3/surprised_3";
				}else if(soundClip == 4){
					randomSound = "Kunder/Kund3/surprised_4";
				}else if(soundClip == 5){
					randomSound = "Kunder/Kund3/surprised_5";
				}
				
				
				SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
			}
		}

		/// <summary>
		/// Each voice has two talk clips, so every branch is an even choice drawn with Range(1,3);
		/// Female1 and Female2 share Kund3.
		/// </summary>
		public static void PlayTalkCustomerAtPoint(int customerType){
			if(customerType == (int)customerVoiceType.Male1){
				int soundClip = Random.Range(1,3);
				
				string randomSound = null;
				
				if(soundClip == 1){
					randomSound = "Kunder/Kund1/talk_1";
				}else if(soundClip == 2){
					randomSound = "Kunder/Kund1/talk_2";
				}
				
				
				SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
			}
			
			if(customerType == (int)customerVoiceType.Male2){
				int soundClip = Random.Range(1,3);
				
				string randomSound = null;
				
				if(soundClip == 1){
					randomSound = "Kunder/Kund2/talk_1";
				}else if(soundClip == 2){
					randomSound = "Kunder/Kund2/talk_2";
				}
				
				
				SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
			}
			
			
			if(customerType == (int)customerVoiceType.Female1){
				int soundClip = Random.Range(1,3);
				
				string randomSound = null;
				
				if(soundClip == 1){
					randomSound = "Kunder/Kund3/talk_1";
				}else if(soundClip == 2){
					randomSound = "Kunder/Kund3/talk_2";
				}
				
				
				SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
			}
			
			
			if(customerType == (int)customerVoiceType.Female2){
				int soundClip = Random.Range(1,3);
				
				string randomSound = null;
				
				if(soundClip == 1){
					randomSound = "Kunder/Kund3/talk_1";
				}else if(soundClip == 2){
					randomSound = "Kunder/Kund3/talk_2";
				}
				
				
				SoundManager.Instance.PlaySoundAtPoint(randomSound, 1.0f);
			}
		}
	}
}
