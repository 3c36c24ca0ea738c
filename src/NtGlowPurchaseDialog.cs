/*
 * Fills a glow purchase panel with a message and, when the after amount is positive, the before
 * and after counts.
 */
using Wizard;
using UnityEngine;

public class NtGlowPurchaseDialog : MonoBehaviour
{
	[SerializeField] private UILabel contentLabel;

	[SerializeField] private UILabel nameLabel;

	[SerializeField] private UILabel beforeLabel;

	[SerializeField] private UILabel afterLabel;

	[SerializeField] private UISprite icon;

	[SerializeField] private UISprite arrow;

	public void Init(string content, int before, int after)
	{
		this.contentLabel.text = content;
		// With after at 0 or below, the name, icon and arrow are hidden and the message moves to
		// the local origin; the count labels' text is not set.
		if (after > 0)
		{
			this.nameLabel.text = SystemText.Get("Nt_glowstone_008");
			this.beforeLabel.text = before.ToString();
			this.afterLabel.text = SystemText.Get("Shop_0045", new string[]
			{
				after.ToString()
			});
			return;
		}
		MonoUtils.SetActive(this.nameLabel, false);
		MonoUtils.SetActive(this.icon, false);
		MonoUtils.SetActive(this.arrow, false);
		this.contentLabel.transform.localPosition = Vector3.zero;
	}
}
