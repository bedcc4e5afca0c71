using UnityEngine;
using UnityEngine.UI;

// 이 코드가 동작하기 위한 필수 Component를 명시해 주는 Attribute
[RequireComponent(typeof(Image))]               // 이 Script를 GameObject에 Setting할 때 Image Component를 GameObject가 가지고 있어야 합니다.
[RequireComponent(typeof(Toggle))]
public class ToggleButtonIcon : MonoBehaviour
{
    public Sprite onIcon;      // On Icon
    public Sprite offIcon;     // Off Icon

    private Toggle toggleButton; // 연결된 Toggle 창

    void Start()
    {
        toggleButton = GetComponent<Toggle>();   // 나를 소유한 GameObject로 부터 Toggle Component 참조값 얻어오기
        // Toggle값이 변화가 일어났을 때 Event에 method("Click")를 등록 처리.
        toggleButton.onValueChanged.AddListener(Click);

        // Sets the icon for the initial state, since no change event has fired yet.
        SetIcon();
    }
    /// <summary>
    /// The new value is ignored because SetIcon reads isOn directly.
    /// </summary>
    public void Click(bool newValue)
    {
        SetIcon();
    }
    void SetIcon()
    {
        if (toggleButton.isOn) GetComponent<Image>().sprite = onIcon;
        else GetComponent<Image>().sprite = offIcon;
    }
}
