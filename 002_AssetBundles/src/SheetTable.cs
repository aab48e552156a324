/*
 * Holds one lazily created shared table whose rows must be handed in through SetRows before
 * GetItemTotal runs, since GetItemTotal reads rows without a null check; IsPopulated reports
 * whether that has happened. GetItemTotal scans every row, matches its "it" text to the reward's
 * name, and sums one column from each matching row.
 */
using System;



using UnityEngine.Events;

using UnityEngine;

using UnityEngine.UI;


using System.Security.Cryptography;



using SimpleJSON;

using UnityEngine.Networking;


using UnityEngine.EventSystems;

using TMPro;

using DG.Tweening;

public class SheetTable {

	private SimpleJSON.JSONArray rows;

	private static SheetTable instance;

	public void SetRows(SimpleJSON.JSONArray data)
	{
		rows = data;
	}

	public static SheetTable Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new SheetTable ();
			}
			return instance;
		}
	}

	public bool IsPopulated()
	{
		return rows != null;
	}

	public float GetItemTotal(WheelOfFortuneReward reward, bool multiplied)
	{
		bool flag = false;
		// A GetCoddsm value of 3 or more switches multiplied totals from the dcx column to dcx3,
		// while unmultiplied totals always use dc.
		if (GameBalance.Instance.GetCoddsm() >= 3)
		{
			flag = true;
		}
		float num = 0f;
		for (int i = 0; i < rows.Count; i++)
		{
			SimpleJSON.JSONObject asObject = rows[i].AsObject;
			if (((string)asObject["it"]).Equals(reward.ToString()))
			{
				float num2 = 0f;
				if (!multiplied)
				{
					num2 = (float)asObject["dc"];
				}
				else if (!flag)
				{
					num2 = (float)asObject["dcx"];
				}
				else
				{
					num2 = (float)asObject["dcx3"];
				}
				num += num2;
			}
		}
		return num;
	}
}
