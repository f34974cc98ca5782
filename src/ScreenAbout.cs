/*
 * Drives the About screen: shows the app version and last cloud sync date, toggles cloud sync, and
 * resets all pack progress after a native confirmation dialog.
 */
using System;
using GarleVia.Libraries.Flow3D;
using PelnoNor.ScreenSystem;
using PelnoNor.Utils;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ScreenAbout : TweenFadeGUIScreen
{
    public Text textVersion, textLastSync;
    public ButtonCloudSync buttonCloudSync;

    protected override void OnAppearing(object objParam)
    {
        App.current.screenTitle = string.Empty;

        if (textVersion != null)
            textVersion.text = String.Format (ScriptLocalization.Format.Version, NativeUtils.AppVersionName);

        buttonCloudSync.isLoading = false;
        UpdateCloudSyncToggle();
        UpdateLastSyncDate();
    }

    public void ResetPackProgress()
    {
        NativeUtils.ShowConfirmNativeDialog(string.Empty, ScriptLocalization.Reset_Progress_Confirm_Message, ScriptLocalization.OK, ScriptLocalization.Cancel, (bool result) => {
            var progress = PlayerProgressManager.current.ComputeGlobalProgress();
            var category = progress.GetCategory(PackCategory.Classic);
            var starsOfFreeClassic = category.StarsFreeOnly;
            var classicInfo = LevelPacks.Info.GetCategory (PackCategory.Classic);
            var freeStarsTotal = classicInfo.TotalStars_FreeOnly;
            // The free Classic stars are measured before the reset, so the counter grows only when
            // a confirmed reset wipes a fully starred free Classic set.
            if (result && starsOfFreeClassic >= freeStarsTotal) {
                DataManager.current.solvedAllResetCount.Value++;
            }

            if (result)
                PlayerProgressManager.current.ResetAllPackProgress();
        });
    }

    public void CloudSyncButton_Click()
    {
        // The new setting is the opposite of what the button shows now.
        var enableSync = !buttonCloudSync.isOn;

        DataManager.current.cloudSyncEnabled.Value = enableSync;
        // Makes the next cloud data load upload local progress.
        PlayerProgressManager.current.pushDataOnNextSync = true;

        UpdateCloudSyncToggle();
    }

    private void OnAuthenticationFinished(bool success)
    {
        if (success) {
            HideLoadingIcon();
        } else {
            // Invoke finds the method by name, so renaming HideLoadingIcon breaks this delayed
            // call.
            Invoke("HideLoadingIcon", 0.5f);
        }

        UpdateCloudSyncToggle();
    }

    private void HideLoadingIcon()
    {
        buttonCloudSync.isLoading = false;
    }

    private void UpdateCloudSyncToggle()
    {
        buttonCloudSync.isOn = DataManager.current.cloudSyncEnabled.Value;
    }

    private void UpdateLastSyncDate()
    {
        var date = PlayerProgressManager.current.lastPlayerProgressSyncDate;
        // Shows nothing when no sync date exists.
        textLastSync.text = date == null ? string.Empty : "Last sync: " + date.Value.ToShortDateString();
    }
}
