using UnityEngine.UI;

/// <summary>
/// The game's button component; it is a plain UI button (interactable, onClick) under the
/// project's own name, so prefabs and code refer to one type.
/// </summary>
public class ButtonIV : Button
{
}
