/*
 * Shows the time trial result, titled as a new record or as time elapsed, with the solved count
 * and the formatted time, and lets the player restart or leave.
 */
using I2.Loc;
using PelnoNor.ScreenSystem;
using GarleVia.Libraries.Utils;
using UnityEngine;
using UnityEngine.UI;

public class DialogTimeTrialEnded : DialogScreen
{
    public Text textTitle;
    public Text textMessage;

    protected override void OnAppearing(object objParam)
    {
        Parameter param = (Parameter)objParam;
        textTitle.text = param.IsScoreBetter ? ScriptLocalization.Script.New_Record : ScriptLocalization.Script.Time_Elapsed;
        // Solved is the first format argument and the time, formatted by
        // LocUtils.FormatTimeTrialTitle, is the second.
        textMessage.text = string.Format(ScriptLocalization.Format.Time_Trial_Result, param.Solved, LocUtils.FormatTimeTrialTitle(param.Time));
    }

    public void RestartTimeTrial()
    {
        GameController.current.RestartTimeTrial();
    }

	public void Dismiss() {	
        // The helper already navigates back once, so this callback steps back a second time.
        DismissAndShowInterstitialIfReady(() =>
            {
                ScreenManager.current.NavigateBack();
            });
    }

    public sealed class Parameter
    {
        public int Time;
        public int Solved;
        public bool IsScoreBetter;

        public Parameter(int time, int solved, bool isScoreBetter)
        {
            Time = time;
            Solved = solved;
            IsScoreBetter = isScoreBetter;
        }
    }
}
