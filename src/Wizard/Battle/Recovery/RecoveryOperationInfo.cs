using System.Collections.Generic;
using System.IO;
using LitJson;
using Wizard.Battle.Operation;

namespace Wizard.Battle.Recovery
{
	/// <summary>
	/// A battle's record file read back: its setup, the operations in the order they were made
	/// (as commands that make them again), the skill targets chosen, and when it was written.
	/// </summary>
	public class RecoveryOperationInfo
	{
		public DataMgr.BattleType BattleType { get; private set; }
		public SetupConditionInfo SetupInfo { get; private set; }
		public IEnumerable<IOperationCommand> ActionCommands { get; private set; }
		public List<string> SkillTargetCardNames { get; private set; }
		/// <summary>When the record was last written (ticks).</summary>
		public long RecordTime { get; private set; }
		/// <summary>When the running turn, the opening and the mulligan started (Unix seconds, 0 when not recorded).</summary>
		public long TurnStartTime { get; private set; }
		public long OpeningStartTime { get; private set; }
		public long MulliganStartTime { get; private set; }

		public RecoveryOperationInfo(string filePath)
			: this(ReadRecoveryFile(filePath))
		{
		}

		public RecoveryOperationInfo(JsonData jsonData)
		{
			BattleType = (DataMgr.BattleType)RecordJson.GetLong(jsonData, "battle_type", 0);
			RecordTime = RecordJson.GetLong(jsonData, "record_time", 0);
			TurnStartTime = RecordJson.GetLong(jsonData, "turn_start_time", 0);
			JsonData setup = RecordJson.Get(jsonData, "setup");
			SetupInfo = new SetupConditionInfo(setup);
			OpeningStartTime = RecordJson.GetLong(setup, "opening_start_time", 0);
			MulliganStartTime = RecordJson.GetLong(setup, "start_mulligan_time", 0);

			List<IOperationCommand> commands = new List<IOperationCommand>();
			ActionCommands = commands;
			JsonData operations = RecordJson.Get(jsonData, "operations");
			if (operations != null && operations.IsArray)
			{
				for (int i = 0; i < operations.Count; i++)
				{
					IOperationCommand command = RecordedOperationCommand.Create(operations[i]);
					if (command != null)
					{
						commands.Add(command);
					}
				}
			}

			SkillTargetCardNames = new List<string>();
			JsonData skillTargets = RecordJson.Get(jsonData, "skill_targets");
			if (skillTargets != null && skillTargets.IsArray)
			{
				for (int i = 0; i < skillTargets.Count; i++)
				{
					SkillTargetCardNames.Add((string)skillTargets[i]);
				}
			}
		}

		/// <summary>The record file as it is written; an empty record when the file is missing.</summary>
		public static JsonData ReadRecoveryFile(string filePath)
		{
			if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
			{
				JsonData empty = new JsonData();
				empty.SetJsonType(JsonType.Object);
				return empty;
			}
			return JsonMapper.ToObject(File.ReadAllText(filePath));
		}
	}
}
