using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pieces the scene builders are made of: each makes one named GameObject under a parent (a root
/// object when the parent is null) holding its component. UI pieces carry a RectTransform, as
/// Unity's UI objects do, and a Button or Toggle carries a child Text named after it with its label.
/// </summary>
internal static class SceneParts
{
    public static GameObject Node(Transform parent, string name, bool active = true)
    {
        GameObject node = new GameObject(name);
        if (parent != null)
        {
            node.transform.SetParent(parent, false);
        }

        node.SetActive(active);
        return node;
    }

    public static T Add<T>(Transform parent, string name, bool active = true) where T : Component
    {
        return Node(parent, name, active).AddComponent<T>();
    }

    /// <summary>A UI node; its RectTransform.</summary>
    public static RectTransform UiNode(Transform parent, string name, bool active = true)
    {
        return Node(parent, name, active).AddComponent<RectTransform>();
    }

    public static T Ui<T>(Transform parent, string name, bool active = true) where T : Component
    {
        return UiNode(parent, name, active).gameObject.AddComponent<T>();
    }

    public static Image Panel(Transform parent, string name, bool active = true)
    {
        return Ui<Image>(parent, name, active);
    }

    public static Text Label(Transform parent, string name, string text = "", bool active = true)
    {
        Text label = Ui<Text>(parent, name, active);
        label.text = text;
        return label;
    }

    /// <summary>A control: an image with its label and the component T (a button, a toggle, a pointer handler).</summary>
    public static T Control<T>(Transform parent, string name, string label) where T : Component
    {
        Image image = Panel(parent, name);
        Label(image.transform, name + "Text", label);
        return image.gameObject.AddComponent<T>();
    }

    public static Button ButtonNode(Transform parent, string name, string label)
    {
        return Control<Button>(parent, name, label);
    }

    /// <summary>The label of a button made by ButtonNode.</summary>
    public static Text Caption(Button button)
    {
        return button.transform.Find(button.name + "Text").GetComponent<Text>();
    }

    public static Toggle ToggleNode(Transform parent, string name, string label, ToggleGroup group, bool isOn = false)
    {
        Toggle toggle = Control<Toggle>(parent, name, label);
        toggle.isOn = isOn;
        toggle.group = group;
        return toggle;
    }

    public static ToggleGroup Group(Transform parent, string name, bool allowSwitchOff = false)
    {
        ToggleGroup group = Ui<ToggleGroup>(parent, name);
        group.allowSwitchOff = allowSwitchOff;
        return group;
    }

    public static Slider SliderNode(Transform parent, string name, float min, float max, bool wholeNumbers)
    {
        Slider slider = Ui<Slider>(parent, name);
        slider.minValue = min;
        slider.maxValue = max;
        slider.wholeNumbers = wholeNumbers;
        return slider;
    }

    public static InputField InputNode(Transform parent, string name, string placeholder)
    {
        InputField input = Panel(parent, name).gameObject.AddComponent<InputField>();
        input.textComponent = Label(input.transform, "Text");
        input.placeholder = Label(input.transform, "Placeholder", placeholder);
        return input;
    }

    /// <summary>A scroll view; its rows go under its content.</summary>
    public static ScrollRect ListNode(Transform parent, string name, bool active = true)
    {
        ScrollRect list = Ui<ScrollRect>(parent, name, active);
        list.content = UiNode(list.transform, "Content");
        return list;
    }

    /// <summary>count UI nodes named prefix1, prefix2 ...</summary>
    public static RectTransform[] Rows(Transform parent, string prefix, int count)
    {
        return Enumerable.Range(1, count).Select(i => UiNode(parent, prefix + i)).ToArray();
    }

    /// <summary>A paint: a material with a placeholder texture of the same name.</summary>
    public static Material Paint(string name)
    {
        return new Material(Shader.Find("Standard")) { name = name, mainTexture = new Texture2D(1, 1) { name = name } };
    }

    public static MeshRenderer RendererNode(Transform parent, string name, Material material)
    {
        MeshRenderer renderer = Add<MeshRenderer>(parent, name);
        renderer.sharedMaterial = material;
        return renderer;
    }
}
