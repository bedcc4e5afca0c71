using UnityEngine;
using TMPro;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

/// <summary>
/// Keeps the message fully visible for ftime seconds, then fades it out over 0.3 s and hides it.
/// </summary>
public class IVPpToast : MonoBehaviour
{
	protected CanvasGroup canvasPopup;
	protected TextMeshProUGUI txtMsg;

	// 페이드
	protected TweenerCore<float, float, FloatOptions> twcFade = null;

	public void Init()
	{
		canvasPopup = GetComponent<CanvasGroup>();
		txtMsg = transform.Find("txtMsg").GetComponent<TextMeshProUGUI>();
	}

	public bool IsOpen()
	{
		return gameObject.activeSelf;
	}

	public void Open(string strmsg, float ftime)
	{
		// 플레이중(실행중)이라면
		if (twcFade != null && twcFade.IsPlaying())
		{
			// 멈춤
			twcFade.Pause();
		}

		// 활성화중일때
		if (gameObject.activeSelf == true)
		{
			// 현재 떠있는 팝업 닫기
			GameUIMgr.SOnClosePopup();
		}

		txtMsg.text = strmsg;
		canvasPopup.alpha = 1.0f;
		gameObject.SetActive(true);

		// 페이드
		if (twcFade == null)
		{
			// The tween is built once with auto-kill off so it can restart for every message.
			// SetUpdate(true) uses unscaled time, so it still fades when timeScale is 0.
			twcFade = canvasPopup.DOFade(0f, 0.3f).SetDelay(ftime).SetAutoKill(false).SetUpdate(true).OnComplete(() =>
			{
				GameUIMgr.SOnClosePopup();
				gameObject.SetActive(false);
			}).Pause();
		}

		// SetDelay does nothing on a tween that has played, so each message's hold time goes to
		// Restart, which replays it from full alpha.
		twcFade.Restart(true, ftime);
	}
}
