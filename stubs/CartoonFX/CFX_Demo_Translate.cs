// Stand-in for Cartoon FX's demo script CFX_Demo_Translate (global namespace): the game only turns
// it off, so it does not move anything.
using UnityEngine;

public class CFX_Demo_Translate : MonoBehaviour { }
