using UnityEngine;
using Wizard;
using Zenvalor;

/// <summary>
/// The other page's phone binding, built in code in its plainest working form: the binding
/// dialog's body the page keeps (the number and code inputs, the buttons to ask for a code, to
/// bind and to unbind, the binding and unbinding panels, the reward part), and the button's label
/// that shows the binding's state.
/// </summary>
public static class PhoneBindPrefabs
{
	public static void AddOtherButtonParts(Wizard.MyPageOtherButtons buttons)
	{
		// the button's own label tells whether a number is bound
		UIButton button = PrefabBuilder.Get<UIButton>(buttons, "_btnConnectPhone");
		PrefabBuilder.Set(buttons, "_txtPhoneBinding", button.GetComponentInChildren<UILabel>());

		// the body the dialog copies, kept asleep: each copy wakes once its dialog holds it
		GameObject root = PrefabBuilder.Get<GameObject>(buttons, "_GameNtPhoneBindingObj");
		root.SetActive(false);
		NtPhoneBindingDialog body = root.AddComponent<NtPhoneBindingDialog>();
		GameObject binding = PrefabBuilder.Child(root, "BindingObj");
		GameObject unbinding = PrefabBuilder.Child(root, "UnBindingObj");
		PrefabBuilder.Set(body, "bindingObj", binding);
		PrefabBuilder.Set(body, "unBindingObj", unbinding);
		PrefabBuilder.Set(body, "m_NumberInput", Input(binding, "NumberInput"));
		PrefabBuilder.Set(body, "m_ValicodeInput", Input(binding, "ValicodeInput"));
		UIButton getCode = PrefabBuilder.Button(binding, "BtnGetValiCode");
		PrefabBuilder.Set(body, "btnGetValiCode", getCode);
		PrefabBuilder.Set(body, "txtGetValiCode", getCode.GetComponentInChildren<UILabel>());
		PrefabBuilder.Set(body, "btnBinding", PrefabBuilder.Button(binding, "BtnBinding"));
		PrefabBuilder.Set(body, "btnUnBinding", PrefabBuilder.Button(unbinding, "BtnUnBinding"));
		RewardBase reward = RewardBase.BuildPrefab().GetComponent<RewardBase>();
		reward.transform.parent = root.transform;
		PrefabBuilder.Set(body, "_rewardBase", reward);
	}

	/// <summary>An input with the label it shows its text on.</summary>
	private static UIInput Input(GameObject parent, string name)
	{
		UIInput input = PrefabBuilder.Child<UIInput>(parent, name);
		input.label = PrefabBuilder.Label(input.gameObject, "Label");
		return input;
	}
}
