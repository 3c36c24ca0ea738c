/*
 * Laboratory field reporting FieldId 17, so its shake skips the book fall; FieldEffectId is 7.
 */
using UnityEngine;

public class LaboratoryNightField : LaboratoryField {
	public LaboratoryNightField(string bgmId = "NONE") : base(bgmId) { }

	public override int FieldId { get { return 17; } }
	public override int FieldEffectId { get { return 7; } }

}
