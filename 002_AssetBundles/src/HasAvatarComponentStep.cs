/*
 * Parses one command string into a value to read, optional any/all lists and a value to set, then
 * tracks a two-state progress flag for the cutscene sequence. All parsing happens once in the
 * constructor, and afterwards only Advance changes State.
 */
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;

public class HasAvatarComponentStep : CutsceneStep
{
				// status
				public ProgressState State;
				public enum ProgressState {start = 0, done = 1};
				/// <summary>
				/// The step counts as finished once State reaches done, whose numeric value is 1.
				/// </summary>
				public override bool IsDone()
				{
						return State == ProgressState.done;
				}

				public string GetTarget = "";
				public List<string> AnyTargets = new List<string>();
				public List<string> AllTargets = new List<string>();

				public string SetTarget3 = "";

				public HasAvatarComponentStep(string e){
								Type = CutsceneStep.CommandType.hasAvatarComponent;

								// get
								if(e.Contains("get("))
								{
												GetTarget = LocalizationTextParser.ExtractValueAfter(e, "get(", ')', true);
								}

								// set
								SetTarget3 = LocalizationTextParser.ExtractValueAfter(e, "set(", ')', true);

								// getany
								if(e.Contains("getany("))
								{
												AnyTargets = LocalizationTextParser.SplitList(e, "getany(", ')', true);
								}

								// getall
								if(e.Contains("getall("))
								{
												AllTargets = LocalizationTextParser.SplitList(e, "getall(", ')', true);
								}

								// offset
								if(CutsceneStep.NoneCode >= 0)
								{
												string mc = "";
												if(CutsceneStep.NoneCode > 0)
												{
																mc = "+" + CutsceneStep.NoneCode.ToString();
												}

												// modify
												AnyTargets = LocalizationTextParser.DecodeList(AnyTargets, mc);
												AllTargets = LocalizationTextParser.DecodeList(AllTargets, mc);
												GetTarget  = LocalizationTextParser.DecodeValue(GetTarget, mc);
								}
				}

				public override bool IsAtTarget()
				{
						// Compares State's numeric value with target2, so 0 matches start and 1
						// matches done.
						return (int)State == target2;
				}
				public override bool IsBlocking()
				{
						return false;
				}
				public override void Advance(int step = 1)
				{
						// Once State is done, further calls leave it unchanged.
						if (!IsDone())
						{
								State = (ProgressState)((int)State + step);
						}
						return;
				}
				public override string GetStateName()
				{
						return State.ToString();
				}
}
