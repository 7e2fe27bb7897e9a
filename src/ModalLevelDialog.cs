using UnityEngine;

public sealed class ModalLevelDialog : ModalDialogBase
{
    // UI objects.
    private UIImage uiImageLevelBar = null;
    private UIImage uiImageMarkings1 = null;
    private UIImage uiImageNextRankUp = null;
    private UIImage uiImageNextReward = null;
    private UITextBlock uiTextBlockLevel = null;
    private UITextBlock uiTextBlockNextLevelUp = null;
    private UITextBlock uiTextBlockNextRankUp = null;
    private UITextBlock uiTextBlockNextReward = null;
    private UITextBlock uiTextBlockRank = null;
    private UIElement uiElementMarkings1 = null;

    // Initialisation
    private void Start()
    {
        base.Start();

        if (uiDialogRoot == null)
        {
        }
    }

    private void DoBindings()
    {
        uiImageLevelBar = Helper.FindInChildren<UIImage>(this.gameObject, "Image: Level");
        uiImageMarkings1 = Helper.FindInChildren<UIImage>(this.gameObject, "Image:Markings1");
        uiImageNextRankUp = Helper.FindInChildren<UIImage>(this.gameObject, "Image: Next Rank Up");
        uiImageNextReward = Helper.FindInChildren<UIImage>(this.gameObject, "Image: Next Reward");
        uiTextBlockLevel = Helper.FindInChildren<UITextBlock>(this.gameObject, "TextBlock: Level");
        uiTextBlockNextLevelUp = Helper.FindInChildren<UITextBlock>(this.gameObject, "TextBlock: Next Level Up");
        uiTextBlockNextRankUp = Helper.FindInChildren<UITextBlock>(this.gameObject, "TextBlock: Next Rank Up");
        uiTextBlockNextReward = Helper.FindInChildren<UITextBlock>(this.gameObject, "TextBlock: Next Reward");
        uiTextBlockRank = Helper.FindInChildren<UITextBlock>(this.gameObject, "TextBlock: Rank");
        uiElementMarkings1 = Helper.FindInChildren<UIElement>(this.gameObject, "Grid:Markings1");
    }

    // Public API.
    public void InvokeDialog()
    {
        // Ensure we are activated.
        gameObject.SetActive(true);

        // Grab the dialog root.
        FindDialogRoot();

        // Enable the dialog modal area.
        uiDialogRoot.Modal = true;

        if (uiImageLevelBar == null) // assume valid if just one is
        {
            DoBindings();
        }

        // Ensure the top strip back button is shown and attached to us.
        ModalTopStripDialog.ShowBackButton(OnClickClose, true);

        // Populate static elements.

        // Gather data.
        int currLevel = PlayerPromotionData.GetLevel();
        float normLevelProgress = PlayerPromotionData.GetNormalisedLevelProgress();
        float nextLevelUpAt = PlayerPromotionData.GetXPRequiredForNextLevel();
        int rankNum = MenuMode_Helpers.GetRank(currLevel);

        // Populate items.
        uiTextBlockLevel.Text = string.Format("{0}", currLevel);

        uiImageLevelBar.FillAmount = normLevelProgress;
        uiImageLevelBar.TintColour = MenuMode_Helpers.GetRankColor(rankNum);
        uiImageMarkings1.TintColour = MenuMode_Helpers.GetRankColor(rankNum);
        uiElementMarkings1.Rotation = new Vector3(0.0f, 0.0f, 360.0f * normLevelProgress);

        uiTextBlockRank.Text = TextManager.Msg("LEVEL_Rank").Replace("<VALUE>", MenuMode_Helpers.GetRankName(rankNum));

        uiTextBlockNextLevelUp.Text = string.Format("{0}", Mathf.CeilToInt(nextLevelUpAt));

        int nextRewardLevel = PlayerPromotionData.GetNextPromotionLevel(currLevel);
        uiTextBlockNextReward.Text = string.Format("{0}", nextRewardLevel);
        uiImageNextReward.TintColour = MenuMode_Helpers.GetRankColor(MenuMode_Helpers.GetRank(nextRewardLevel));

        int nextRankLevel = MenuMode_Helpers.GetLevelForNextRank(currLevel);
        uiTextBlockNextRankUp.Text = string.Format("{0}", nextRankLevel);
        uiImageNextRankUp.TintColour = MenuMode_Helpers.GetRankColor(MenuMode_Helpers.GetRank(nextRankLevel));

        // Show the dialog contents.
        ShowDialogAndTopStrip(true);

        // Force an update on the dialog root. This guarantees everything is ready to go when we exit.
        uiDialogRoot.ForceUpdate();
    }

    // Invoke dismissal.
    private void DismissDialog()
    {
        // Hide the dialog contents.
        ShowDialogAndTopStrip(false);

        // Hide the button now.
        ModalTopStripDialog.HideBackButton();

        // Revert the dialog modal area.
        uiDialogRoot.Modal = false;
    }

    // Static API.
    public static ModalLevelDialog FindDialogObject(string dlgName)
    {
        // Handy since a generic FindObjectOfType() will fail since the root will be disabled for menu's that aren't the active one.
        ModalLevelDialog[] modalQuestsDialogs = Resources.FindObjectsOfTypeAll(typeof(ModalLevelDialog)) as ModalLevelDialog[];

        for (int i = 0; i < modalQuestsDialogs.Length; ++i)
        {
            if (modalQuestsDialogs[i].gameObject.name == dlgName)
                return modalQuestsDialogs[i];
        }

        return null;
    }

    // Static API.
    public static void DismissDialog(string dlgName)
    {
        ModalLevelDialog dlgObj = FindDialogObject(dlgName);
        if (dlgObj != null)
            dlgObj.DismissDialog();
    }

    // Event handlers.

    private void OnClickClose(UIControl uiControl)
    {
        DismissDialog();
    }
}
