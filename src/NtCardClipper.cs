/*
 * Swaps the shaders of textured UI children under a soft-clipping NGUI panel to clip-aware
 * variants. Start checks the panel, finds both replacement shaders by name and schedules Clip to
 * run repeatedly. ClipImmediately repeats that setup and runs one pass at once, while Clear and
 * OnDestroy stop the repeating pass.
 */
using System;
using Cute;
using static Cute.Toolbox;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class NtCardClipper : MonoBehaviour
{
	const string ShaderNameNormalCard = "Wizard/NtClipNormalVariantCardShader";
	const string ShaderNamePremCard = "Wizard/NtClipPremVariantCardShader";
	/// <summary>
	/// Seconds between Clip passes; with a delay of 0 the first pass runs right after Start.
	/// </summary>
	const float  ClipInterval = 0.1f;


	UIPanel m_targetPanel;
	Shader m_shader_n;
	Shader m_shader_p;


	// Use this for initialization
	void Start ()
	{
		// 必要なコンポーネント取得
		m_targetPanel = this.GetComponent<UIPanel>();

		// ぬるぽチェック
		if(m_targetPanel == null)
		{
			throw new ArgumentNullException("Cann't find the right UIPanel");
		}

		// Only soft clipping needs these shaders; any other mode throws, so Clip is never
		// scheduled.
		if(m_targetPanel.clipping != UIDrawCall.Clipping.SoftClip)
		{
			throw new InvalidOperationException("Don't need to clip");
		}

		m_shader_n = Shader.Find(ShaderNameNormalCard);
		m_shader_p = Shader.Find(ShaderNamePremCard);

		// 登録
		if(IsInvoking("Clip") == false)
		{
			InvokeRepeating("Clip",0,ClipInterval);
		}

	}

	public void ClipImmediately()
	{
		// 必要なコンポーネント取得
		m_targetPanel = this.GetComponent<UIPanel>();

		// ぬるぽチェック
		if(m_targetPanel == null)
		{
			throw new ArgumentNullException("Cann't find the right UIPanel");
		}

		if(m_targetPanel.clipping != UIDrawCall.Clipping.SoftClip)
		{
			throw new InvalidOperationException("Don't need to clip");
		}

		m_shader_n = Shader.Find(ShaderNameNormalCard);
		m_shader_p = Shader.Find(ShaderNamePremCard);

		Clip();
	}

	void Clip()
	{
		// Children are collected again on every pass, so textures added after Start are switched
		// on a later pass.
		UITexture[] children = this.GetComponentsInChildren<UITexture>();

		foreach(var texture in children)
		{
			Material material = texture.material;
			if(material != null)
			{
				// Materials already switched no longer match either source name, so repeated
				// passes leave them as they are.
				if(material.shader.name == "Wizard/Card/Basic_Front0_Back0_Normal" && material.shader.name != ShaderNameNormalCard )
				{
					material.shader = m_shader_n;
				}
				else if(material.shader.name == "Wizard/VariantCardShader" && material.shader.name != ShaderNamePremCard )
				{
					material.shader = m_shader_p;
				}
			}
		}
	}

	public void Clear()
	{
		CancelInvoke("Clip");
	}

	void OnDestroy()
	{

		CancelInvoke("Clip");
		m_shader_n = null;
		m_shader_p = null;
	}
}
