using UnityEngine.UI;

/// <summary>
/// A plain UI button under the project's own name, so prefabs and code refer to one type.
/// </summary>
public class ButtonIV : Button
{
}
