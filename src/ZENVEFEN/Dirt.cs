/*
 * Fades one dirt smudge as it is scrubbed. Callers lower its target alpha through SpongeClean or
 * SpinnerClean, and Update eases the sprite's alpha toward that target. Once alpha falls below
 * zero, the smudge marks itself clean and turns its collider off. In the wash scene it then raises
 * the game controller's dirt-removed event for the car taken from its DirtMaster.
 */
using UnityEngine;

namespace ZENVEFEN
{
	public class Dirt : MonoBehaviour
	{
		/// <summary>
		/// While alpha is above this, scrubbing lowers the target a little at a time; at or below
		/// it, the next scrub drops the target to -2 so the smudge fades out on its own.
		/// </summary>
		const float DIRT_SUFFICIENTLY_CLEANED_ALPHA = 0.7f;
		float spongeReduction = 3f;
		float spinnerReduction = 1f;
	
		BoxCollider boxCollider;
		float currentAlpha;
		float targetAlpha;
		exSprite sprite;


		// Reference to it's dirt master
		public DirtMaster dirtMasterRef;

		// Reference to Car Object that it is attached
		private Car attachedToCar;
		private bool _isClean = false;

		void Start ()
		{
			boxCollider = gameObject.GetComponent<BoxCollider>();
			sprite = gameObject.GetComponent<exSprite>();
			
			currentAlpha = sprite.color.a;
			targetAlpha = currentAlpha;
			
			attachedToCar = dirtMasterRef.attachedCar;

			DisableCollider();
		}

		public void SpongeClean()
		{
			if(currentAlpha > DIRT_SUFFICIENTLY_CLEANED_ALPHA)
			{
				// Scaled by deltaTime, so at 60 fps one sponge call takes about 0.05 off the
				// target and one spinner call about 0.017.
				targetAlpha = targetAlpha - spongeReduction* Time.deltaTime;
			}
			else
			{
				targetAlpha = -2.0f;
			}
		}

		public void SpinnerClean()
		{
			if(currentAlpha > DIRT_SUFFICIENTLY_CLEANED_ALPHA)
			{
				targetAlpha = targetAlpha - spinnerReduction* Time.deltaTime;
			}
			else
			{
				targetAlpha = -2.0f;
			}

		}

		void Update ()
		{
			// Alpha moves toward the target at 1 per second, so a smudge dropped from 0.7 toward
			// -2 crosses zero after about 0.7 s; once _isClean is set nothing here runs again.
			if (!_isClean && !Mathf.Approximately (currentAlpha, targetAlpha)) {
				
				if (currentAlpha < 0) {					
 					_isClean = true;
					DisableCollider();

					if(SceneManager.HORIZONTAL_SCENES.Length > 0)
					{
						if(currentAlpha > DIRT_SUFFICIENTLY_CLEANED_ALPHA && SceneManager.GetCurrentSceneName() == SceneManager.SPARE_PARTS_SCENE)
						{
							Settings.gameController.ThrowDirtRemovedEvent(this, attachedToCar);
						}
						else if(SceneManager.GetCurrentSceneName() == SceneManager.WASH_SCENE)
						{
							Settings.gameController.ThrowDirtRemovedEvent(this, attachedToCar);
						}
					}
				}
				// lerp alpha
				currentAlpha = Mathf.MoveTowards (currentAlpha, targetAlpha, 1 * Time.deltaTime);
				sprite.color = new Color (sprite.color.r, sprite.color.g, sprite.color.b, currentAlpha);

			}
		}
		
		public void EnableCollider()
		{
			boxCollider.enabled = true;
		}	
		
		public void DisableCollider()
		{						
			boxCollider.enabled = false;
		}
		
		void OnDestroy() {					
			// A smudge destroyed while still mostly opaque in the spare-parts scene still reports
			// itself removed, so its DirtMaster's count drops.
			if(SceneManager.HORIZONTAL_SCENES.Length > 0)
				{
				if(currentAlpha > DIRT_SUFFICIENTLY_CLEANED_ALPHA && SceneManager.GetCurrentSceneName() == SceneManager.SPARE_PARTS_SCENE)
				{
					Settings.gameController.ThrowDirtRemovedEvent(this, attachedToCar);
				}				
			}
			
		}
		

	}
}
