/*
 * Test scene manager that initializes AddressableMgr with 3 at start.
 */
using UnityEngine;

public class ZTestSceneMgr : MonoBehaviour
{
    [SerializeField] SpriteRenderer[] sprs;
    void Start()
    {
        AddressableMgr.Init(3);
    }

    public void BtnSpriteTest()
    {

    }
}
