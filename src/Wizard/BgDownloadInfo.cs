/*
 * Shows background download progress as a percentage and a gauge each frame; once progress reaches
 * 100% it waits DISAPPEAR_TIME_S, fades out over the same time, and destroys its object when the
 * alpha reaches zero.
 */
using Cute;
using UnityEngine;

namespace Wizard
{
	public class BgDownloadInfo : MonoBehaviour
	{
		[SerializeField] private UILabel _label;
		[SerializeField] private UIGauge _progressBar;
		
		private float? _finishedTime;
		private const float DISAPPEAR_TIME_S = 0.5f;

		private TweenAlpha _alpha;
		
		private void Update()
		{
			var downloaded = Toolbox.ResourcesManager.GetDownloadCompletedSize();    // 完了
			var downloadSize = Wizard.Title.ResourceDownloader.BgDownloadSize;    // 全体
			var p = downloaded / (float) downloadSize;
			p = Zenvalor.NtCaculateDownloadRate.GetTotalDownloadPercent();

			if (p >= 1)
			{
				// Clamped so the label never shows more than 100.0%, e.g. 0.4567 shows as "45.7%".
				p = 1;//完了に成ったのを
				// The first finished frame records the time; after more than 0.5 s the fade
				// starts, and a later frame with alpha at 0 destroys the object.
				if (_finishedTime != null)
				{
					if (Time.realtimeSinceStartup - _finishedTime.Value > DISAPPEAR_TIME_S)
					{
						if (_alpha == null)
						{
							_alpha = TweenAlpha.Begin(gameObject, DISAPPEAR_TIME_S, 0);
						}
						else if(_alpha.value == 0)
						{
							Destroy(gameObject);
						}

					}
				}
				else
				{
					_finishedTime = Time.realtimeSinceStartup;
				}
			}

			//ラベルのテキスト更新(ゲージ更新は自動)
			_label.text = (p * 100).ToString("0.0") + "%";
            _progressBar.Value = p;
        }
	}
}
