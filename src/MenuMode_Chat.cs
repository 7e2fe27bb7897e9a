/*
 * Chat screen (mode chat), entered through Show from the top strip's chat button: the global chat
 * room or, for a player in a cartel, the cartel's chat; the last messages of the chosen room, one
 * row each with its sender and text, and a text to send to it.
 */
using System;
using UnityEngine;

/// <summary>
/// The chosen room outlives the screen, so opening chat again starts in the room last viewed, as
/// long as the player is still in a cartel.
/// </summary>
public sealed class MenuMode_Chat : MenuMode
{
	/// <summary>
	/// Names the scene whose root node, camera and UI root this screen uses; DoEnumerateScenes
	/// lists the same scene.
	/// </summary>
	public static readonly string modeScene = "MenuScene_Chat";

	/// <summary>
	/// Emptied and refilled on every successful fetch, so it only ever shows the rows of the latest
	/// reply.
	/// </summary>
	private UIStackPanel uiStackPanelMessages;
	/// <summary>
	/// Holds the room on screen, true for the cartel room; OnClickSend reads it to choose which put
	/// request to send.
	/// </summary>
	private bool cartelRoom;

	/// <summary>
	/// All four buttons are bound once in Awake; their handlers are installed in Begin and removed
	/// in End, so taps only act while this mode is current.
	/// </summary>
	private XUIButton buttonGlobal = new XUIButton();
	private XUIButton buttonCartel = new XUIButton();
	private XUIButton buttonMessageText = new XUIButton();
	private XUIButton buttonSend = new XUIButton();

	/// <summary>
	/// Finds the global chat room the first time, then opens the chat.
	/// </summary>
	public static void Show()
	{
		// ChatRoomID stays null until a find-room request has filled it; after that, opening chat
		// needs no server call.
		if (MonoSingletonAuto<ProfileManager>.Instance.ChatRoomID != null)
		{
			MenuController.TransitionToMode(MenuController.MenuModes.chat);
			return;
		}

		// The callback dismisses the wait dialog on both the error and the success path.
		UIHelper.ShowServerWaitDialog();
		MonoSingletonAuto<ProfileManager>.Instance.RequestFindChatRoom(delegate(bool errorOccurred)
		{
			UIHelper.DismissServerWaitDialog();
			if (errorOccurred)
			{
				// On error the transition is skipped and the current screen stays up.
				ServerErrorHandler.ProcessServerError();
				return;
			}
			MenuController.TransitionToMode(MenuController.MenuModes.chat);
		});
	}

	public override void Awake(MenuController menuController)
	{
		base.Awake(menuController);

		GameObject goRoot = MenuController.GetSceneRootNode(modeScene);

		uiStackPanelMessages = Helper.FindInChildren<UIStackPanel>(goRoot, "StackPanel: Messages");

		// Both room buttons go through ShowRoom, which records the choice and fetches that room's
		// messages.
		buttonGlobal.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Global"), uiControl => ShowRoom(false), XUIButton.StateType.AnimateBorderColours);
		buttonCartel.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Cartel"), uiControl => ShowRoom(true), XUIButton.StateType.AnimateBorderColours);
		// The length limit passed to the keyboard comes from the meta constants, so the text sent
		// can't be longer than chatMaxMessageLength.
		buttonMessageText.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: MessageText"), uiControl => MenuMode_Helpers.EditText(buttonMessageText, MetaConstsManager.metaConsts.chatMaxMessageLength), XUIButton.StateType.AnimateBorderColours);
		buttonSend.Bind(Helper.FindInChildren<UIButton>(goRoot, "Button: Send"), OnClickSend, XUIButton.StateType.AnimateBorderColours);
	}

	public override void Begin(MenuController menuController, int prevMode)
	{
		base.Begin(menuController, prevMode);

		MenuController.DisableAllCameras();
		MenuController.GetSceneCamera(modeScene).enabled = true;
		MenuController.SetUIRootCamera(modeScene);

		buttonGlobal.InstallEventHandlers();
		buttonCartel.InstallEventHandlers();
		buttonMessageText.InstallEventHandlers();
		buttonSend.InstallEventHandlers();

		// A valid CartelUID means the player is in a cartel; without one the cartel button is
		// hidden.
		bool inCartel = MonoSingletonAuto<ProfileManager>.Instance.GetProfile().CartelUID.Valid();
		buttonCartel.SetActive(inCartel);
		// Example: the player last viewed the cartel room and has since left the cartel, so
		// inCartel is false and the global room opens, and ShowRoom resets cartelRoom to false.
		ShowRoom(cartelRoom && inCartel);

		ModalTopStripDialog.ShowBackButton(null, true);
		MenuController.EnableSkyboxCamera(true);
		MenuController.ForceUIRootUpdate(modeScene);
	}

	public override void End(MenuController menuController, int nextMode)
	{
		ModalTopStripDialog.HideBackButton();

		buttonGlobal.RemoveEventHandlers();
		buttonCartel.RemoveEventHandlers();
		buttonMessageText.RemoveEventHandlers();
		buttonSend.RemoveEventHandlers();
	}

	/// <summary>
	/// Fetches the last messages of the global or the cartel room and lists them.
	/// </summary>
	private void ShowRoom(bool cartel)
	{
		// Stored before the request goes out, so a send that follows uses this room even if the
		// fetch fails.
		cartelRoom = cartel;
		ProfileManager profileManager = MonoSingletonAuto<ProfileManager>.Instance;
		UIHelper.ShowServerWaitDialog();
		if (cartelRoom)
		{
			// Both requests use OnMessagesArrived, which lists whatever
			// ProfileManager.ChatMessages holds once the reply has come in; the message count
			// differs per room.
			profileManager.RequestCartelChatGetN(MetaConstsManager.metaConsts.chatCartelMaxMessageCount, OnMessagesArrived);
		}
		else
		{
			profileManager.RequestChatGetN(profileManager.ChatRoomID, MetaConstsManager.metaConsts.chatGlobalMaxMessageCount, OnMessagesArrived);
		}
	}

	private void OnMessagesArrived(bool errorOccurred)
	{
		UIHelper.DismissServerWaitDialog();
		if (errorOccurred)
		{
			ServerErrorHandler.ProcessServerError();
			return;
		}

		// This runs only after a successful reply, so on an error the rows already shown stay.
		uiStackPanelMessages.DestroyChildElements();
		foreach (MetaChatMessage message in MonoSingletonAuto<ProfileManager>.Instance.ChatMessages)
		{
			// Each message gets its own prefab instance, added in the order ChatMessages gives.
			GameObject goItem = UnityEngine.Object.Instantiate(MonoSingleton<MenuController>.Instance.uiPrefabs.prefabChatMessageItem);
			uiStackPanelMessages.AddChild(goItem.GetComponent<UIElement>());
			Helper.FindInChildren<UISystemText>(goItem, "SystemText: Name").Text = (string)message.Name;
			Helper.FindInChildren<UISystemText>(goItem, "SystemText: Text").Text = (string)message.Text;
		}
		// Forces a layout pass so the new rows show at once.
		MenuController.ForceUIRootUpdate(modeScene);
	}

	/// <summary>
	/// Sends the typed text to the room shown, then lists the room again; a blank text is not sent.
	/// </summary>
	private void OnClickSend(UIControl uiControl)
	{
		string messageText = buttonMessageText.GetUISystemText().Text;
		// Example: a text of only spaces trims to length 0, nothing is sent and the field keeps
		// its text.
		if (messageText.Trim().Length == 0)
		{
			return;
		}

		// The put requests take an array of messages; this sends one.
		string[] strs = new string[] { messageText };
		// The field is emptied as soon as sending starts, before any reply comes.
		buttonMessageText.SetText(string.Empty);

		ProfileManager profileManager = MonoSingletonAuto<ProfileManager>.Instance;
		UIHelper.ShowServerWaitDialog();
		ServerDataManager.ServerResponseDel onSent = delegate(bool errorOccurred)
		{
			UIHelper.DismissServerWaitDialog();
			if (errorOccurred)
			{
				ServerErrorHandler.ProcessServerError();
				return;
			}
			// Fetching the room again after a good send lists the new message; ShowRoom opens its
			// own wait dialog.
			ShowRoom(cartelRoom);
		};
		// The room is read when Send is tapped, so the message goes to the room then on screen.
		if (cartelRoom)
		{
			profileManager.RequestCartelChatPutNew(strs, onSent);
		}
		else
		{
			profileManager.RequestGlobalChatPutNew(profileManager.ChatRoomID, strs, onSent);
		}
	}

	protected override string[] DoEnumerateScenes()
	{
		return new string[] { modeScene };
	}
}
