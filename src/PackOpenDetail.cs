/*
 * Pairs a list of card packs with a list of rewards.
 */
using System.Collections.Generic;
using Wizard.Scripts.Network.Data.TaskData.Arena;


public class PackOpenDetail
{
    public List<CardPack> pack_list;
    public List<Reward> reward_list { get; set; }
}
