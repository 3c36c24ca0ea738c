/*
 * Holds one competition schedule entry read from a LitJson object. The constructor fills only
 * state, name, begin_time, location, room_id and result_display_end_time, and every other field
 * keeps its default value.
 */
using LitJson;
using UnityEngine;

public class OCFastCompetitonScheduleDetail
{
	public OCFastCompetitonScheduleDetail(JsonData data)
	{
		// state and room_id are converted with ToInt, and the other fields are stored through
		// ToString.
		this.state = data["state"].ToInt();
		this.name = data["name"].ToString();
		this.begin_time = data["begin_time"].ToString();
		this.location = data["location"].ToString();
		this.room_id = data["room_id"].ToInt();
		this.result_display_end_time = data["result_display_end_time"].ToString();
	}

	public int competiton_id;

	public string grade;

	public int tag;

	public string introduction_url;

	public string signup_begin_time;

	public string signup_end_time;

	public int signup_left_num;

	public int round;

	public string name;

	public int state;

	public string begin_time;

	public string location;

	public int room_id;

	public string result_display_end_time;
}
