// Stand-in for the Unity engine's Component and Behaviour: attachment to a GameObject, lookups, enabled.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            // Null for a component with no GameObject; in Unity a component always belongs to a
            // GameObject.
            get { return (object)owner == null ? null : owner.transform; }
        }

        internal override string GetName()
        {
            return (object)owner == null ? objectName : owner.name;
        }

        internal override void SetName(string value)
        {
            if ((object)owner == null)
            {
                objectName = value;
            }
            else
            {
                owner.name = value;
            }
        }

        // Called by AddComponent once the component is on its GameObject (not for a clone).
        internal virtual void OnAdded()
        {
        }

        public T GetComponent<T>()
        {
            return (object)owner == null ? default(T) : owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return (object)owner == null ? default(T) : owner.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return (object)owner == null ? new T[0] : owner.GetComponentsInChildren<T>();
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Rigidbody rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }

        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public ParticleSystem particleSystem
        {
            get { return GetComponent<ParticleSystem>(); }
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }
                enabledFlag = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if ((object)mb != null)
                {
                    EngineLoop.RefreshBehaviour(mb);
                }
            }
        }
    }
}
