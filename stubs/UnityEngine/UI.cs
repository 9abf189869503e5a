// Stand-in for the Unity engine: the UI components and their events.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void RemoveAllListeners() => calls.Clear();

        public void Invoke()
        {
            foreach (var call in calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var call in calls.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    /// <summary>
    /// A new value raises onValueChanged with it.
    /// </summary>
    public class ValueControl<T> : MonoBehaviour
    {
        T current;
        public UnityEvent<T> onValueChanged = new UnityEvent<T>();

        public T value
        {
            get => current;
            set
            {
                if (EqualityComparer<T>.Default.Equals(current, value)) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Dropdown : ValueControl<int> { }

    /// <summary>
    /// This Slider keeps any float it is given, whereas Unity's Slider clamps the value to its
    /// minValue..maxValue range (0 to 1 by default) before comparing and raising onValueChanged.
    /// </summary>
    public class Slider : ValueControl<float> { }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
    }
}
