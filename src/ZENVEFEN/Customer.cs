/*
 * Builds a 2D customer character at runtime from Resources prefabs named in a CustomerData,
 * recolors its spline parts from named palettes, and binds a separate controller rig whose
 * RageConstraints follow the generated parts. AssembleCustomer or AssembleRaceCharacter must run
 * first. Each one creates the parts, calls SetColors and then SetupController, parents the
 * character and the rig under this object, and halves its x and y scale. After Start subscribes to
 * GameController.onCustomerReactionEvent, each event plays a matching voice sound and animation
 * after a delay. Meanwhile a coroutine blinks the eyes at random intervals.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

namespace ZENVEFEN
{
    public class Customer:MonoBehaviour
    {   //0 Male1,1 Male2, 2 Female1, 3 Female2,
        /// <summary>
        /// Within this class, sounds are chosen by the integer customerVoice, not by these strings.
        /// </summary>
        public static readonly string[] VOICE_OPTIONS = { "Male1", "Male2", "Female1", "Female2" };

        /// <summary>
        /// Happy reactions choose one of these two clips at random. Every other reaction has a
        /// single clip name, which is passed to AnimationController.PlayAnimation.
        /// </summary>
        private static readonly string[] happyAnimations = { "Happy01", "Happy02" };
        private static readonly string angryAnimation = "Angry01";
        private static readonly string frightenedAnimation = "Fright01";
        private static readonly string surprisedAnimation = "Suprised01";
        private static readonly string complainAnimation = "Complain01";

        /// <summary>
        /// Both are set by SetupController. controllerTrans is then parented under this object, and
        /// callers that seat the customer in a car shift it by CUSTOMER_IN_CAR_OFFSET.
        /// </summary>
        public GameObject controller;
        public Transform controllerTrans;

        /// <summary>
        /// These part references are kept after assembly so SetColors and SetupController can reach
        /// them. Optional parts stay null when their prefab name is "None".
        /// </summary>
        private GameObject body;
        private GameObject head;
        private Transform faceTrans; //special group to get all face parts as children

        private GameObject handL;
        private GameObject handR;

        private GameObject legL;
        private GameObject legR;
        private GameObject lowerLegL;
        private GameObject lowerLegR;

        private GameObject shirt;
        private GameObject skirt;

        private GameObject eyes;
        private GameObject earRings;
        private GameObject eyeBrows;
        private GameObject glasses;
        private GameObject headAccessories; //this actually means "hair"
        private GameObject mouth;
        private GameObject neckAccessories;
        private GameObject nose;

        /// <summary>
        /// SetupController adds these at runtime and fills them with animations from Resources, so
        /// they are null until assembly.
        /// </summary>
        public ObjectAnimator mouthAnimator;
        public ObjectAnimator eyeLeftAnimator;
        public ObjectAnimator eyeRightAnimator;
        private AnimationController animationController;

        /// <summary>
        /// The default 1 is overwritten during assembly with data.voice + 1.
        /// </summary>
        private int customerVoice = 1; //index of sound library

        /// <summary>
        /// Added to controllerTrans.localPosition when a customer is placed in a car frame.
        /// </summary>
        public static readonly Vector3 CUSTOMER_IN_CAR_OFFSET = new Vector3(-47f, 113f, 50f);
        
        /// <summary>
        /// The subscription happens once, in Start, and OnDestroy removes it.
        /// </summary>
        void Start()
        {
            GameController.onCustomerReactionEvent += OnCustomerReactionEvent;
            started = true;
        }

        /// <summary>
        /// Unity calls OnEnable before Start, so this flag keeps the first enable away from eye
        /// animators that may not exist yet.
        /// </summary>
        private bool started = false;
        void OnEnable()
        {
            // Disabling the object stops its coroutines, so each re-enable resets both eyes to
            // their default frame and restarts blinking.
            if(started)
            {
                eyeLeftAnimator.ShowDefaultFrame();
                eyeRightAnimator.ShowDefaultFrame();
                StartCoroutine(RunEyeBlinking());
            }
        }

        public void OnCustomerReactionEvent(CustomerReactionEvent reactionEvent, float delay)
        {
            // The event is static and StartCoroutine fails on an inactive object, so a hidden
            // customer ignores reactions.
            if(gameObject.activeInHierarchy)
            {
                StartCoroutine(CustomerReactionRoutine(reactionEvent, delay));
            }
        }

        IEnumerator CustomerReactionRoutine(CustomerReactionEvent reactionEvent, float delay)
        {
            // Both the sound and the animation start only after the caller's delay has elapsed.
            yield return new WaitForSeconds(delay);

            string animName = null;

            print("CUSTOMER REACTION EVENT: " + reactionEvent);

            switch(reactionEvent)
            {
                case CustomerReactionEvent.Frightened:
                    animName = frightenedAnimation;
                    SoundCollective.PlayFrightCustomerAtPoint(customerVoice);
                    break;
                case CustomerReactionEvent.Angry:
                    animName = angryAnimation;
                    SoundCollective.PlayAngryCustomerAtPoint(customerVoice);
                    break;
                case CustomerReactionEvent.Happy:
                    // Integer Range excludes 2, so rand is 0 or 1.
                    int rand = UnityEngine.Random.Range(0, happyAnimations.Length);
                    animName = happyAnimations[rand];
                    SoundCollective.PlayHappyCustomerAtPoint(customerVoice);
                    break;
                case CustomerReactionEvent.Surprised:
                    animName = surprisedAnimation;
                    SoundCollective.PlaySurprisedCustomerAtPoint(customerVoice);
                    break;
                case CustomerReactionEvent.Complain:
                    animName = complainAnimation;
                    SoundCollective.PlayTalkCustomerAtPoint(customerVoice);
                    break;
            }

            // A reaction value that the switch does not handle leaves animName null, so neither a
            // sound nor an animation plays.
            if (animName != null)
            {
                animationController.PlayAnimation(animName);
            }
        }

        /// <summary>
        /// Assembles the customer from the given data.
        /// </summary>
        /// <param name="data">Data.</param>
        public void AssembleCustomer(CustomerData data)
        {
            // Voice 0 becomes 1 and voice 3 becomes 4. This shifted value is what the
            // SoundCollective reaction calls receive.
            customerVoice = data.voice+1;

            // This component's own transform becomes the parent of both the drawn character and
            // its controller rig.
            Transform controllerJointRoot = transform;

            // A new empty root holds the body, the head hangs under the body, and most face parts
            // sit under the head's FaceGroup child, so moving the root carries the whole
            // character.
            GameObject root = new GameObject("Customer");
            Transform rootTrans = root.transform;
            // Reactions play through this component, so assembly must come before any reaction
            // event.
            animationController = gameObject.AddComponent<AnimationController>();

            body = Instantiate(Resources.Load("Customer/Body")) as GameObject;
            Transform bodyTrans = body.transform;
            
            head = Instantiate(Resources.Load("Customer/Head")) as GameObject;
            
            bodyTrans.parent = rootTrans;
            head.transform.parent = bodyTrans;

            // These Find paths are fixed child names inside the prefabs. A renamed child makes
            // Find return null, and the following .gameObject access throws.
            faceTrans = head.transform.Find("FaceGroup");

            handL = bodyTrans.Find("HandL").gameObject;
            handR = bodyTrans.Find("HandR").gameObject;

            legL = bodyTrans.Find("LegL").gameObject;
            legR = bodyTrans.Find("LegR").gameObject;
            
            lowerLegL = legL.transform.Find("LowerLegL").gameObject;
            lowerLegR = legR.transform.Find("LowerLegR").gameObject;

            shirt = bodyTrans.Find("Cloth/BasicT-Shirt").gameObject;
            skirt = bodyTrans.Find("Cloth/BasicSkirt").gameObject;
            // The body prefab always contains the skirt. Only its active state follows hasSkirt.
            if (!data.hasSkirt)
            {
                skirt.SetActive(false);
            }

            eyes = Instantiate(Resources.Load("Customer/Eyes/" + data.eyesPrefab)) as GameObject;
            eyes.transform.parent = faceTrans;

            // The literal "None" skips an optional part and leaves its field null.
            // RecolorCustomerPart ignores a null part, and SetupController gives its constraint a
            // null follower.
            if (data.earRingsPrefab != "None")
            {
                earRings = Instantiate(Resources.Load("Customer/EarRings/" + data.earRingsPrefab)) as GameObject;
                earRings.transform.parent = faceTrans;
            }

            eyeBrows = Instantiate(Resources.Load("Customer/EyeBrow/" + data.eyeBrowsPrefab)) as GameObject;
            eyeBrows.transform.parent = faceTrans;

            if (data.glassesPrefab != "None")
            {
                glasses = Instantiate(Resources.Load("Customer/Glasses/" + data.glassesPrefab)) as GameObject;
                glasses.transform.parent = faceTrans;
            }

            // Unlike ear rings, glasses and neck accessories, head accessories have no "None" case
            // here, so they are always loaded.
            headAccessories = Instantiate(Resources.Load("Customer/HeadAccessories/" + data.headAccessoriesPrefab)) as GameObject;
            headAccessories.transform.parent = faceTrans;

            mouth = Instantiate(Resources.Load("Customer/Mouth/" + data.mouthPrefab)) as GameObject;
            mouth.transform.parent = faceTrans;

            if (data.neckAccessoriesPrefab != "None")
            {
                neckAccessories = Instantiate(Resources.Load("Customer/NeckAccessories/" + data.neckAccessoriesPrefab)) as GameObject;
                // Neck accessories attach to the head itself rather than to FaceGroup.
                neckAccessories.transform.parent = head.transform;
            }
            
            nose = Instantiate(Resources.Load("Customer/Nose/" + data.nosePrefab)) as GameObject;
            nose.transform.parent = faceTrans;

            // Both steps need every part created above.
            SetColors(data);
            SetupController();

            // Parenting both hierarchies under one object lets the scale set below apply to the
            // character and the rig alike.
            rootTrans.parent = controllerJointRoot;
            controllerTrans.parent = controllerJointRoot;

            // This starts blinking after the first assembly. OnEnable restarts it after later
            // re-enables.
            StartCoroutine(RunEyeBlinking());

            // Halves width and height and keeps z at 1.
            controllerJointRoot.localScale = new Vector3(0.5f, 0.5f, 1);

        }

        public void AssembleRaceCharacter()
        {
            // Follows the same sequence as AssembleCustomer, with three differences. The data is
            // the database's race character, the body comes from the racing folder, and the head
            // and neck accessories are fixed racing prefabs that are always present.
            CustomerData data = Database.customerDatabase.GetRaceCharacterData();

            customerVoice = data.voice + 1;

            Transform controllerJointRoot = transform;

            GameObject root = new GameObject("Customer");
            Transform rootTrans = root.transform;
            animationController = gameObject.AddComponent<AnimationController>();

            body = Instantiate(Resources.Load("Customer/Racing/Body")) as GameObject;
            Transform bodyTrans = body.transform;
            
            head = Instantiate(Resources.Load("Customer/Head")) as GameObject;
            
            bodyTrans.parent = rootTrans;
            head.transform.parent = bodyTrans;

            faceTrans = head.transform.Find("FaceGroup");

            handL = bodyTrans.Find("HandL").gameObject;
            handR = bodyTrans.Find("HandR").gameObject;

            legL = bodyTrans.Find("LegL").gameObject;
            legR = bodyTrans.Find("LegR").gameObject;
            
            lowerLegL = legL.transform.Find("LowerLegL").gameObject;
            lowerLegR = legR.transform.Find("LowerLegR").gameObject;

            shirt = bodyTrans.Find("Cloth/BasicT-Shirt").gameObject;
            skirt = bodyTrans.Find("Cloth/BasicSkirt").gameObject;
            if (!data.hasSkirt)
            {
                skirt.SetActive(false);
            }
            
            eyes = Instantiate(Resources.Load("Customer/Eyes/" + data.eyesPrefab)) as GameObject;
            eyes.transform.parent = faceTrans;
            
            if (data.earRingsPrefab != "None")
            {
                earRings = Instantiate(Resources.Load("Customer/EarRings/" + data.earRingsPrefab)) as GameObject;
                earRings.transform.parent = faceTrans;
            }

            eyeBrows = Instantiate(Resources.Load("Customer/EyeBrow/" + data.eyeBrowsPrefab)) as GameObject;
            eyeBrows.transform.parent = faceTrans;

            if (data.glassesPrefab != "None")
            {
                glasses = Instantiate(Resources.Load("Customer/Glasses/" + data.glassesPrefab)) as GameObject;
                glasses.transform.parent = faceTrans;
            }
            
            // The data's headAccessoriesPrefab and neckAccessoriesPrefab are not read in this
            // method.
            headAccessories = Instantiate(Resources.Load("Customer/Racing/RacingHeadAccessories1")) as GameObject;
            headAccessories.transform.parent = faceTrans;
            
            mouth = Instantiate(Resources.Load("Customer/Mouth/" + data.mouthPrefab)) as GameObject;
            mouth.transform.parent = faceTrans;
           
            neckAccessories = Instantiate(Resources.Load("Customer/Racing/RacingNeckAccessories")) as GameObject;
            neckAccessories.transform.parent = head.transform;
            
            nose = Instantiate(Resources.Load("Customer/Nose/" + data.nosePrefab)) as GameObject;
            nose.transform.parent = faceTrans;
            
            SetColors(data);
            SetupController();

            rootTrans.parent = controllerJointRoot;
            controllerTrans.parent = controllerJointRoot;

            StartCoroutine(RunEyeBlinking());

            controllerJointRoot.localScale = new Vector3(0.5f, 0.5f, 1);

        }

        /// <summary>
        /// Runs until the coroutine is stopped. Every 2 to 4 seconds, with the wait drawn anew each
        /// time, both eyes blink together, but only when neither eye is already playing an
        /// animation, so a blink never cuts into another eye animation.
        /// </summary>
        private IEnumerator RunEyeBlinking()
        {
            while(true)
            {
                yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 4f));
                if(eyeLeftAnimator.currentAnimation == null && eyeRightAnimator.currentAnimation == null)
                {
                    if(eyeLeftAnimator != null && eyeRightAnimator != null)
                    {
                        eyeLeftAnimator.PlayAnimation("Blink");
                        eyeRightAnimator.PlayAnimation("Blink");
                    }
                }
            }
        }

        /// <summary>
        /// Each part takes a palette by name and an index from the data. headAccessories is colored
        /// twice with different prefixes: splines whose names start with "HairColored" take the
        /// hair color, and those starting with "Colored" take the accessory color. The two sets
        /// stay apart because "HairColored" does not start with "Colored".
        /// </summary>
        private void SetColors(CustomerData data)
        {
            // Body and head share one palette and one index, so their colors always match.
            ChangeColor(body, data.bodyColorIndex, "BodyColored");
            ChangeColor(head, data.bodyColorIndex, "BodyColored");
            ChangeColor(headAccessories, data.hairColorIndex, "HairColored");
            ChangeColor(eyeBrows, data.hairColorIndex, "HairColored");
            ChangeColor(mouth, data.hairColorIndex, "HairColored");
            ChangeColor(shirt, data.topColorIndex, "Colored");
            // Hands take the top color and legs the bottom color, while lower legs take the shoe
            // color.
            ChangeColor(handL, data.topColorIndex, "Colored");
            ChangeColor(handR, data.topColorIndex, "Colored");
            // When hasSkirt is false the skirt is inactive, and GetComponentsInChildren without
            // includeInactive skips inactive objects, so no skirt splines are recolored in that
            // case.
            ChangeColor(skirt, data.bottomColorIndex, "Colored");
            ChangeColor(legL, data.bottomColorIndex, "Colored");
            ChangeColor(legR, data.bottomColorIndex, "Colored");
            ChangeColor(lowerLegL, data.shoeColorIndex, "Colored");
            ChangeColor(lowerLegR, data.shoeColorIndex, "Colored");
            ChangeColor(eyes, data.eyeColorIndex, "EyesColored");
            ChangeColor(glasses, data.glassesColorIndex, "Colored");
            ChangeColor(earRings, data.earRingsColorIndex, "Colored");
            ChangeColor(neckAccessories, data.neckAccessoryColorIndex, "Colored");
            ChangeColor(headAccessories, data.headAccessoryColorIndex, "Colored");
        }
        /// <summary>
        /// Change the color of body part.
        /// </summary>
        /// <param name="part">Part.</param>
        /// <param name="colorIndex">Color index.</param>
        /// <param name="paletteName">Palette name.</param>
        private void ChangeColor(GameObject part, int colorIndex, string paletteName)
        {
            // The palette name also serves as the spline name prefix below. For example,
            // bodyColorIndex 2 picks the third color of the "BodyColored" palette.
            PaletteData paletteData = Database.paletteDatabase.GetPaletteData(paletteName);
            Color color = paletteData.colors[colorIndex];

            RecolorCustomerPart(part, color, paletteName);
        }

        /// <summary>
        /// Changes the fill color of all the spline meshes under the part
        /// whose names start with the given prefix.
        /// </summary>
        /// <param name="part">Recolor parent.</param>
        /// <param name="color">color to set.</param>
        /// <param name="recolorPrefix">Name prefix of the meshes to recolor.</param>
        private void RecolorCustomerPart(GameObject part, Color color, string recolorPrefix)
        {
            if (part != null)
            {
                // Searches the whole child hierarchy, so nested splines of a part are recolored
                // too.
                RageSpline[] renderers = part.GetComponentsInChildren<RageSpline>();
                for (int rendererIndex = 0; rendererIndex < renderers.Length; rendererIndex++)
                {
                    // This is a prefix test, not equality, so a spline named "Colored2" matches
                    // "Colored".
                    if (renderers[rendererIndex].name.StartsWith(recolorPrefix))
                    {
                        renderers[rendererIndex].SetFillColor1(color);
                        // The mesh is refreshed after the fill change so that the new color is
                        // shown.
                        renderers[rendererIndex].RefreshMeshInEditor(true, false, false);
                    }
                }
            }
        }

        public static bool IsCustomerRecolorablePart(string name)
        {
            // Requires an exact match with one of the four palette names used by SetColors. A name
            // like "Colored2", which recoloring accepts by prefix, returns false here.
            return name.Equals("Colored") || name.Equals("HairColored") || name.Equals("EyesColored") || name.Equals("BodyColored");
        }


        void SetupController()
        {
            // The controller prefab is instantiated on its own. Its CustomerControllerHelper lists
            // the RageConstraints that will drive the parts.
            controller = Instantiate(Resources.Load("Customer/_Controllers")) as GameObject;
            controllerTrans = controller.transform;
            CustomerControllerHelper controllerHelper = controller.GetComponent<CustomerControllerHelper>();
            
            // Each constraint's Follower is set to the generated part it should move. Every lookup
            // below depends on fixed child names in the prefabs.
            controllerHelper.main.Follower = body;
            controllerHelper.body.Follower = shirt;
            
            // Resolved once and reused for the finger and thumb lookups. handL2 follows this same
            // HandL transform.
            Transform handLTrans = handL.transform.Find("UpperArmL/LowerArmL/HandL");
            controllerHelper.handL.Follower = handL;
            controllerHelper.lowerArmL.Follower = handL.transform.Find("UpperArmL/LowerArmL").gameObject;
            controllerHelper.handL2.Follower = handL.transform.Find("UpperArmL/LowerArmL/HandL").gameObject;
            controllerHelper.finger1L.Follower = handLTrans.Find("Q4/Finger1L").gameObject;
            controllerHelper.finger2L.Follower = handLTrans.Find("Q4/Finger2L").gameObject;
            controllerHelper.finger3L.Follower = handLTrans.Find("Q4/Finger3L").gameObject;
            controllerHelper.fingerThumbL.Follower = handLTrans.FindChild("ThumbL").gameObject;

            Transform handRTrans = handR.transform.Find("UpperArmR/LowerArmR/HandR");
            controllerHelper.handR.Follower = handR;
            controllerHelper.lowerArmR.Follower = handR.transform.Find("UpperArmR/LowerArmR").gameObject;
            controllerHelper.handR2.Follower = handR.transform.Find("UpperArmR/LowerArmR/HandR").gameObject;
            controllerHelper.finger1R.Follower = handRTrans.Find("Q14/Finger1R").gameObject;
            controllerHelper.finger2R.Follower = handRTrans.Find("Q14/Finger2R").gameObject;
            controllerHelper.finger3R.Follower = handRTrans.Find("Q14/Finger3R").gameObject;
            controllerHelper.fingerThumbR.Follower = handRTrans.FindChild("ThumbR").gameObject;
            
            controllerHelper.head.Follower = head;
            controllerHelper.face.Follower = faceTrans.gameObject;
            controllerHelper.eyeBrow.Follower = eyeBrows;
            controllerHelper.eyeBrowL.Follower = eyeBrows.transform.FindChild("EyeBrowL").gameObject;
            controllerHelper.eyeBrowR.Follower = eyeBrows.transform.FindChild("EyeBrowR").gameObject;
            
            Transform eyeGroupLTrans = eyes.transform.FindChild("EyeGroupL");
            controllerHelper.eyeGroupL.Follower = eyeGroupLTrans.gameObject;
            // The eye animators are created here, so RunEyeBlinking and the restart in OnEnable
            // depend on assembly having run.
            eyeLeftAnimator = eyeGroupLTrans.gameObject.AddComponent<ObjectAnimator>();
            eyeLeftAnimator.animatorIdentifier = "customerEyeL";
            eyeLeftAnimator.defaultFrameName = "x1";
            // Loaded once and shared by both eyes. The foreach casts every loaded object to
            // ObjectAnimation, so any other asset type in that folder throws InvalidCastException.
            UnityEngine.Object[] eyeAnimations = Resources.LoadAll("Animations/Customer/Eyes", typeof(UnityEngine.Object));
            foreach (ObjectAnimation anim in eyeAnimations)
            {
                eyeLeftAnimator.objectAnimations.Add(anim);
            }
           
            // The pupil follower comes from whichever eye frame GetCorrectEyePupil selects.
            controllerHelper.pupilL.Follower = GetCorrectEyePupil( eyeGroupLTrans,true);

            Transform eyeGroupRTrans = eyes.transform.FindChild("EyeGroupR");
            controllerHelper.eyeGroupR.Follower = eyeGroupRTrans.gameObject;
            eyeRightAnimator = eyeGroupRTrans.gameObject.AddComponent<ObjectAnimator>();
            eyeRightAnimator.animatorIdentifier = "customerEyeR";
            eyeRightAnimator.defaultFrameName = "x1";
            foreach (ObjectAnimation anim in eyeAnimations)
            {
                eyeRightAnimator.objectAnimations.Add(anim);
            }
            controllerHelper.pupilR.Follower = GetCorrectEyePupil(eyeGroupRTrans, false);

            // glasses and neckAccessories are null when the data named "None", and their
            // constraints then get a null follower.
            controllerHelper.glasses.Follower = glasses;
            controllerHelper.headAccessories.Follower = headAccessories;
            
            controllerHelper.mouth.Follower = mouth;
            // The mouth animator loads its own animations folder and uses a different default
            // frame from the eyes.
            mouthAnimator = mouth.AddComponent<ObjectAnimator>();
            mouthAnimator.animatorIdentifier = "customerMouth";
            mouthAnimator.defaultFrameName = "x5";
            UnityEngine.Object[] mouthAnimations = Resources.LoadAll("Animations/Customer/Mouth", typeof(UnityEngine.Object));
            foreach(ObjectAnimation anim in mouthAnimations)
            {
                mouthAnimator.objectAnimations.Add(anim);
            }
            
            
            controllerHelper.nose.Follower = nose;
            controllerHelper.neckAccessories.Follower = neckAccessories;

            //just destroy the little helper, as tweeners have already been copied
            Destroy(controllerHelper);
        }

        /// <summary>
        /// Picks the eye frame child whose name ends in "1": child 0 if its name does, otherwise
        /// child 1 without checking its name. For example, children named "x2" then "x1" select
        /// child 1, and the result is that child's "PupilL" or "PupilR", depending on left.
        /// </summary>
        private GameObject GetCorrectEyePupil(Transform eyeGroup, bool left)
        {
            Transform activeFrame = eyeGroup.GetChild(0);
            if(!activeFrame.name.EndsWith("1"))
            {
                activeFrame = eyeGroup.GetChild(1);
            }

            return activeFrame.FindChild("Pupil" + (left ? "L" : "R")).gameObject;
        }

        void LoadAnimations()
        {
        }

        /// <summary>
        /// Without this, the static event would keep calling a destroyed customer, and its
        /// gameObject access would throw.
        /// </summary>
        void OnDestroy()
        {
            GameController.onCustomerReactionEvent -= OnCustomerReactionEvent;
        }

	}
}
