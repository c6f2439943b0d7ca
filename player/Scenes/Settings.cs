using UnityEngine;
using UnityEngine.UI;

namespace GamePlayer
{
    /// <summary>The menu's settings: the gesture size slider, stored in the DataStore, and a value setter listening to it.</summary>
    public class SettingsScene : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "menu" }; } }

        public override void Build()
        {
            var sliderObject = new GameObject("GestureSizeSlider");
            var slider = sliderObject.AddComponent<Slider>();
            slider.minValue = 0.5f;
            slider.maxValue = 2f;
            var connector = sliderObject.AddComponent<DataStoreSliderConnector>();
            connector.value = Gesturator.GesturatorScaler.GesutatorSizeKey;
            slider.onValueChanged.AddListener(connector.SetValue);

            var setter = new GameObject("GestureSizeValue").AddComponent<DataStoreFloatValueSetter>();
            setter.value = Gesturator.GesturatorScaler.GesutatorSizeKey;
        }
    }
}
