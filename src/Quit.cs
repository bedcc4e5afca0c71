using UnityEngine;

public class Quit : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    public void Update()
    {
        // On Android the back button arrives as KeyCode.Escape, so this handles both the back
        // button and the escape key. It closes the screen on top; with none open it asks to quit.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (GoodsInfo.SCloseMenu() || NoticeMgr.SCloseMenu())
                return;
            SingleMgr.OpenPopup2Button(LocalizationText.GetText("all_quitdo"), QuitYes);
        }
    }

    void QuitYes()
    {
        // Data still waiting for its server save is saved there before quitting.
        if (SingleMgr.IsNeedSave)
            SingleMgr.GameFinishSvSave();
        else
            SingleMgr.GameFinish();
    }
}
