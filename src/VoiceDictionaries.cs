/*
 * Builds the voice dictionaries of one card from its master card parameter and derives a short
 * voice id from them. The constructor fills the play and evo dictionaries from one string each,
 * fills two dictionaries per call from the attack and destroy strings, and fills two lists from
 * the skill string, passing "" for any null string. VoiceId is computed only after those fields
 * are set, because GetVoiceId reads them. GetNormalPlayVoices later filters the play voice names
 * by their suffix tags.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard;

public class VoiceDictionaries
{
    public VoiceDictionary playVoices;
    public VoiceDictionary evoVoices;
    public VoiceDictionary atkVoices;
    public VoiceDictionary evoAtkVoices;
    public VoiceDictionary destroyVoices;
    public VoiceDictionary evoDestroyVoices;
    public List<VoiceDictionary> skillVoices;
    public List<VoiceDictionary> evoSkillVoices;
    public List<VoiceDictionary> attachSkillVoices;
    /// <summary>
    /// Holds the text before the first underscore of the first voice name GetVoiceId finds, or ""
    /// when no dictionary yields a name.
    /// </summary>
    public string VoiceId { get; private set; }

    const string UNDER_BAR = "_";

    public VoiceDictionaries(int cardId, CardMaster.CardMasterId cardMasterId)
    {
        var cardParameter = CardMaster.GetInstance(cardMasterId).GetCardParameterFromId(cardId);
        // With no card parameter the voice fields stay null; GetVoiceId then finds no voice and
        // returns "".
        if (cardParameter != null)
        {
            VoiceDictionary.SettingVoiceData(ref playVoices, cardParameter.PlayVoice != null ? cardParameter.PlayVoice : "");
            VoiceDictionary.SettingVoiceData(ref evoVoices, cardParameter.EvoVoice != null ? cardParameter.EvoVoice : "");

            VoiceDictionary.SettingVoiceData(ref atkVoices, ref evoAtkVoices, cardParameter.AtkVoice != null ? cardParameter.AtkVoice : "");
            VoiceDictionary.SettingVoiceData(ref destroyVoices, ref evoDestroyVoices, cardParameter.DestroyVoice != null ? cardParameter.DestroyVoice : "");

            VoiceDictionary.SettingVoiceDataList(out skillVoices, out evoSkillVoices, cardParameter.SkillVoice != null ? cardParameter.SkillVoice : "");
        }
        // Created empty here, so the last check in GetVoiceId finds nothing during construction.
        attachSkillVoices = new List<VoiceDictionary>();

        VoiceId = GetVoiceId();
    }

    /// <summary>
    /// Writes retVoiceID only on success. A null dictionary, an empty voice list or an empty first
    /// name leave it untouched and return false.
    /// </summary>
    private bool GetVoiceIDBeforeUnderBar(VoiceDictionary dic, ref string retVoiceID)
    {
        if (dic == null)
        {
            return false;
        }
        var voiceIDArray = dic.GetAllVoiceList();
        if (voiceIDArray.Length == 0)
        {
            return false;
 }
        if (string.IsNullOrEmpty(voiceIDArray[0]))
        {
            return false;
        }
        // Only the first name counts: "abc_01" gives "abc", and a name without an underscore is
        // returned whole.
        retVoiceID = voiceIDArray[0].Split(new string[] { UNDER_BAR }, System.StringSplitOptions.None)[0];
        return true;
    }

    /// <summary>
    /// Stops at the first dictionary in the list that yields a prefix. A null or empty list returns
    /// false.
    /// </summary>
    private bool GetVoiceIDListBeforeUnderBar(List<VoiceDictionary> dicList, ref string retVoiceID)
    {
        if (dicList != null && dicList.Count > 0)
        {
            for(int i = 0; i < dicList.Count; i++) {
                if (GetVoiceIDBeforeUnderBar(dicList[i], ref retVoiceID))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Checks the sources in a fixed priority order, from play voices through to attach skill
    /// voices, and returns the first prefix found.
    /// </summary>
    private string GetVoiceId()
    {
        var retVoiceID = "";
        if (GetVoiceIDBeforeUnderBar(playVoices, ref retVoiceID))
        {
            return retVoiceID;
        }
        if (GetVoiceIDBeforeUnderBar(evoVoices, ref retVoiceID))
        {
            return retVoiceID;
        }
        if (GetVoiceIDBeforeUnderBar(atkVoices, ref retVoiceID))
        {
            return retVoiceID;
        }
        if (GetVoiceIDBeforeUnderBar(evoAtkVoices, ref retVoiceID))
        {
            return retVoiceID;
        }
        if (GetVoiceIDBeforeUnderBar(destroyVoices, ref retVoiceID))
        {
            return retVoiceID;
        }
        if (GetVoiceIDBeforeUnderBar(evoDestroyVoices, ref retVoiceID))
        {
            return retVoiceID;
        }
        if(GetVoiceIDListBeforeUnderBar(skillVoices, ref retVoiceID))
        {
            return retVoiceID;
        }
        if(GetVoiceIDListBeforeUnderBar(evoSkillVoices, ref retVoiceID))
        {
            return retVoiceID;
        }
        GetVoiceIDListBeforeUnderBar(attachSkillVoices, ref retVoiceID);

        return retVoiceID;
    }

    public List<string> GetNormalPlayVoices()
    {
        var psVoices = playVoices.GetAllVoiceList().ToList();

        List<string> removePickVoices = new List<string>();
        for (int i = 0; i < psVoices.Count; i++)
        {
            var voice = psVoices.ElementAt(i);
            // A name tagged _ub, _sb or _ssb is kept unchanged if it has the _ubp, _sbp or _ssbp
            // form. The l form is rewritten to the base tag, so "x_ubl1" becomes "x_ub1". A bare
            // tag such as "x_ub1" is dropped.
            if(voice.Contains("_ub") || voice.Contains("_sb") || voice.Contains("_ssb"))
            {
                if(!voice.Contains("_ubp") && !voice.Contains("_sbp") && !voice.Contains("_ssbp"))
                {
                    if (voice.Contains("_ubl")){
                        psVoices[i] = psVoices[i].Replace("_ubl", "_ub");
                    }
                    else if (voice.Contains("_sbl")){
                        psVoices[i] = psVoices[i].Replace("_sbl", "_sb");
                    }
                    else if (voice.Contains("_ssbl")){
                        psVoices[i] = psVoices[i].Replace("_ssbl", "_ssb");
                    }
                    else
                    {
                        removePickVoices.Add(voice);
                    }
                }
            }
        }
        // Names are removed after the loop so indices do not shift during it. Each collected name
        // removes one matching entry, so duplicates are all removed.
        foreach(var removePickVoice in removePickVoices)
        {
            psVoices.Remove(removePickVoice);
        }
        
        return psVoices;
    }    
}
