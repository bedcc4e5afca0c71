/*
 * A floating on-screen joystick. A press places the pad and stick at the touch point, dragging
 * moves the stick up to 82 units from there, and outside PvP battles Update sends the drag
 * direction to BattleMgr every frame. Releasing hides the images and stops the movement. The
 * static methods read the last VirtualPad that ran Awake, so one must exist before they are
 * called.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

public class VirtualPad : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{
	private static VirtualPad curMgr;

	[SerializeField]
	private Image Controller;

	[SerializeField]
	private Image stick;

	private Canvas canvas;

	private Camera uiCamera;
	private RectTransform canvasRect;
	private bool istouch;
	private bool isDrag;

	float fdist;

	Vector2 saveVec;
	Vector2 resultVec;
	Vector2 MoveVec;
	Vector2 DragVec;

	private void Awake()
	{
		curMgr = this;
		canvas = transform.parent.GetComponent<Canvas>();
		canvasRect = canvas.GetComponent<RectTransform>();
	}

	public void OnDrag(PointerEventData eventData)
	{
		// In PvP, drags are ignored, but press and release still update istouch.
		if (BattleMgr.GetBattleType() != BattleMgr.BattleType.Pvp)
		{
			if (!isDrag)
			{
				isDrag = true;

				Controller.enabled = true;
				stick.enabled = true;
			}

			RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, eventData.position, uiCamera, out DragVec);
			resultVec = DragVec - saveVec;

			MoveVec = resultVec.normalized;


			// The stick is clamped to 82 units; for example, a drag 100 units right of the press
			// puts it at saveVec + (82, 0).
			fdist = Vector2.Distance(saveVec, DragVec) < 82 ? Vector2.Distance(saveVec, DragVec) : 82;

			stick.rectTransform.anchoredPosition = saveVec + MoveVec * fdist;
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		istouch = false;
		isDrag = false;
		
		Controller.enabled = false;
		stick.enabled = false;

	}

	public void OnPointerDown(PointerEventData eventData)
	{
		RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, eventData.position, uiCamera, out saveVec);
		Controller.rectTransform.anchoredPosition = saveVec;
		stick.rectTransform.anchoredPosition = saveVec;

		istouch = true;
	}

	public static bool isTouchScreen()
	{
		return curMgr.istouch;
	}
	void Update()
	{
		if (isDrag)
		{
			BattleMgr.MoveToDir(MoveVec);
		}
	}

	public static void setCamera(Camera uicam)
	{
		curMgr.uiCamera = uicam;
	}
}
