/// <summary>
/// MenuMode CartelLobbyView - Panels
/// </summary>

using System;
using System.Collections.Generic;
using UnityEngine;

// Panel: CartelInfo
public class CartelInfoPanel
{
    // Cached GameObject
    protected GameObject goPanel;

    // Colors
    private static Color colorDefaultBkgnd     = new Color32( 33,  34,  36, 255 );
    /// <summary>
    /// Each colour has a darker partner for the "Border: Bkgnd Dark" elements. Populate picks the
    /// "Own" pair for the local profile's cartel and the default pair for any other cartel.
    /// </summary>
    private static Color colorDefaultBkgndDark = new Color32( 24,  24,  24, 255 );
    private static Color colorOwnBkgnd         = new Color32( 30,  63,  74, 255 );
    private static Color colorOwnBkgndDark     = new Color32( 22,  45,  53, 255 );

    // UIElements - derived
    private List<UIBorder> borderBkgndList      = new List<UIBorder>();
    /// <summary>
    /// These stay null or empty until CreateAndBind finds them by child name. Populate and the
    /// avatar methods dereference them, so CreateAndBind must run first.
    /// </summary>
    private List<UIBorder> borderBkgndDarkList  = new List<UIBorder>();
    private UIBorder uiBorderAvatarEdge         = null;
    private UIImage  uiImageAvatar              = null;
    private UIImage  uiImageAvatarOverlay       = null;
    private UIImage  uiImageNameIcon            = null;
    private UISystemText uiSystemTextName       = null;
    private UITextBlock uiTextBlockType         = null;
    private UITextBlock uiTextBlockMembers      = null;
    private UITextBlock uiTextBlockPosition     = null;
    private UITextBlock uiTextBlockTrophies     = null;
    private UIGrid uiGridInfo                   = null;
    private UIGrid uiGridPosition               = null;
    private UIImage uiImageVIP                  = null;
    private UIImage uiImagePositionIcon         = null;

    // Member data
    private MetaID               cartelInternalID = (MetaID)String.Empty;

    // XUI: Buttons
    private XUIButton buttonAction = new XUIButton();

    /// <summary>
    /// Instantiates the cartel info prefab and parents it under uiParent. The root UIButton is
    /// bound, so the whole panel is clickable. The named child elements are then cached for later
    /// population. Call this once per panel, before any Populate call.
    /// </summary>
    public void CreateAndBind( UIElement uiParent )
    {
        goPanel = GameObject.Instantiate( MenuController.Instance.uiPrefabs.prefabCartelInfoPanel ) as GameObject;
        uiParent.AddChild( goPanel.GetComponent< UIElement >() );

        // Bind buttons
        buttonAction.Bind( goPanel.GetComponent<UIButton>(), this.OnClick, XUIButton.StateType.AnimateBorderColours );
        buttonAction.InstallEventHandlers();

        // Bind elements
        this.borderBkgndList = new List<UIBorder>( Helper.FindAllInChildren<UIBorder>( this.goPanel, "Border: Bkgnd" ) );
        // The background borders are collected as lists because several children may share one
        // name, and Populate recolours every element in them.
        this.borderBkgndDarkList = new List<UIBorder>( Helper.FindAllInChildren<UIBorder>( this.goPanel, "Border: Bkgnd Dark" ) );
        this.uiBorderAvatarEdge = Helper.FindInChildren<UIBorder>( this.goPanel, "Border: Avatar Edge" );
        this.uiImageAvatar = Helper.FindInChildren<UIImage>( this.goPanel, "Image: Icon" );
        this.uiImageAvatarOverlay = Helper.FindInChildren<UIImage>( this.goPanel, "Image: Avatar Overlay" );
        this.uiImageNameIcon = Helper.FindInChildren<UIImage>( this.goPanel, "Image: Name Icon" );
        this.uiGridInfo = Helper.FindInChildren<UIGrid>( this.goPanel, "Grid:Info" );
        this.uiGridPosition = Helper.FindInChildren<UIGrid>( this.goPanel, "Grid:Position" );
        this.uiSystemTextName = Helper.FindInChildren<UISystemText>( this.goPanel, "SystemText: Name" );
        this.uiTextBlockType = Helper.FindInChildren<UITextBlock>( this.goPanel, "TextBlock: Type" );
        this.uiTextBlockMembers = Helper.FindInChildren<UITextBlock>( this.goPanel, "TextBlock: Members" );
        this.uiTextBlockPosition = Helper.FindInChildren<UITextBlock>( this.goPanel, "TextBlock: Position" );
        this.uiTextBlockTrophies = Helper.FindInChildren<UITextBlock>( this.goPanel, "TextBlock: Trophies" );
        this.uiImageVIP = Helper.FindInChildren<UIImage>( this.goPanel, "Image:VIP" );
        this.uiImagePositionIcon = Helper.FindInChildren<UIImage>(this.goPanel, "Image: Position Icon");
    }

    /// <summary>
    /// Forwards a MetaCartel's fields to the full overload. It passes an empty position with no
    /// position icon, shows the info grid and hides the position grid.
    /// </summary>
    public void Populate( MetaCartel cartelInfo )
    {
        // Cartel Info
        this.Populate(
            cartelInfo.InternalID,
            cartelInfo.Name,
            MenuController.Instance.uiAtlases.atlasLeagueIcons,
            MenuMode_Helpers.GetCartelLeagueIconFromIndex_Small( cartelInfo.IconLeagueCartel ),
            MenuMode_Helpers.GetCartelAccessibilityAsManagedText(cartelInfo.Access),
            cartelInfo.Icon,
            cartelInfo.NumMembers,
            cartelInfo.Trophies,
            cartelInfo.MaxVIPToken,
            String.Empty,
            null,
            String.Empty,
            true,
            false );

        // This must come after the full Populate, which resets the overlay to Hidden. The halo
        // overlay shows only while the HaloCartel time is still in the future.
        bool showHaloCartel = cartelInfo.HaloCartel.IsInTheFuture();
        if( showHaloCartel )
        {
            this.PopulateAvatarOverlay( MenuController.Instance.uiAtlases.atlasUIElementsHeist, "Top_Cartel" );
        }
    }

    /// <summary>
    /// Fills every bound element from explicit values. It ends by resetting the avatar edge and
    /// overlay, so PopulateAvatarEdge or PopulateAvatarOverlay must be called after it to take
    /// effect.
    /// </summary>
    public void Populate(
        MetaID cartelID,
        MetaUTF8String cartelName,
        UIAtlas cartelNameIconAtlas, string cartelNameIconAtlasSprite,
        string cartelInfoText,
        int cartelIcon,
        int cartelMemberCount,
        int cartelTrophies,
        int cartelMaxVIPToken,
        string cartelPosition,
        UIAtlas cartelPositionIconAtlas, string cartelPositionIconAtlasSprite,
        bool showInfo,
        bool showPosition )
    {
        // The ID is kept so that OnClick can later open this cartel's view.
        this.cartelInternalID = cartelID;

        // Compares the cartel ID with the local profile's CartelUID to choose the highlighted or
        // default colour pair.
        bool isOwnCartel = (cartelID == MonoSingletonAuto<ProfileManager>.Instance.GetProfile().CartelUID);
        Color bkgndColour = isOwnCartel ? colorOwnBkgnd : colorDefaultBkgnd;
        Color bkgndDarkColour = isOwnCartel ? colorOwnBkgndDark : colorDefaultBkgndDark;

        foreach( var border in this.borderBkgndList )
            border.Colour = bkgndColour;
        foreach( var border in this.borderBkgndDarkList )
            border.Colour = bkgndDarkColour;

        this.uiSystemTextName.Text = (string)cartelName;

        // The name icon shows only when an atlas and a non-empty sprite name are both supplied.
        // Otherwise it is collapsed.
        if( cartelNameIconAtlas != null && cartelNameIconAtlasSprite != null && cartelNameIconAtlasSprite.Length > 0 )
        {
            this.uiImageNameIcon.Atlas = cartelNameIconAtlas;
            this.uiImageNameIcon.AtlasSprite = cartelNameIconAtlasSprite;
            this.uiImageNameIcon.Visibility = UIElement.VisibilityType.Visible;
        }
        else
        {
            this.uiImageNameIcon.Visibility = UIElement.VisibilityType.Collapsed;
        }

        // The avatar is always drawn from the cartel icon atlas sprite by index. Only the overlay
        // and edge vary on top of it.
        this.uiImageAvatar.AtlasSprite = MenuMode_Helpers.GetCartelIconFromIndex( cartelIcon );
        this.uiTextBlockType.TextManagerMessage = cartelInfoText;
        // Fills the membership template's <VALUE> and <MAX> placeholders. For example, 12 members
        // with a configured maximum of 50 puts 12 and 50 into the text.
        this.uiTextBlockMembers.Text = TextManager.Msg( "CARTEL_Info_Membership" ).Replace( "<VALUE>", cartelMemberCount.ToString() ).Replace( "<MAX>", MetaConstsManager.metaConsts.cartelMaxMembers.ToString() );
        this.uiTextBlockPosition.Text = cartelPosition;
        this.uiTextBlockTrophies.Text = string.Format( "{0}", cartelTrophies );
        // The VIP badge sprite comes from the VIP level that matches the cartel's MaxVIPToken
        // value.
        this.uiImageVIP.AtlasSprite = MonoSingletonAuto<MetaVIPManager>.Instance.GetVIPLevel( cartelMaxVIPToken ).badgeSprite;

        // The position icon follows the same rule as the name icon: it needs an atlas and a
        // non-empty sprite, or it collapses.
        if( cartelPositionIconAtlas != null && cartelPositionIconAtlasSprite != null && cartelPositionIconAtlasSprite.Length > 0 )
        {
            this.uiImagePositionIcon.Atlas = cartelPositionIconAtlas;
            this.uiImagePositionIcon.AtlasSprite = cartelPositionIconAtlasSprite;
            this.uiImagePositionIcon.Visibility = UIElement.VisibilityType.Visible;
        }
        else
        {
            this.uiImagePositionIcon.Visibility = UIElement.VisibilityType.Collapsed;
        }

        // The info and position grids are collapsed, not hidden, when switched off.
        this.uiGridInfo.Visibility = showInfo ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Collapsed;
        this.uiGridPosition.Visibility = showPosition ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Collapsed;

        // Avatar overlay defaults
        this.uiBorderAvatarEdge.Visibility = UIElement.VisibilityType.Collapsed;
        // Both avatar decorations are cleared on every populate, so a reused panel does not keep
        // an edge or overlay from an earlier cartel.
        this.uiImageAvatarOverlay.Visibility = UIElement.VisibilityType.Hidden;
    }

    /// <summary>
    /// Shows a coloured ring around the avatar. It only sticks if called after Populate.
    /// </summary>
    public void PopulateAvatarEdge( Color edgeColour )
    {
        this.uiBorderAvatarEdge.Colour = edgeColour;
        this.uiBorderAvatarEdge.Visibility = UIElement.VisibilityType.Visible;
    }

    public void PopulateAvatarOverlay(UIAtlas atlas, string sprite)
    {
        this.uiImageAvatarOverlay.Atlas = atlas;
        this.uiImageAvatarOverlay.AtlasSprite = sprite;
        this.uiImageAvatarOverlay.Visibility = UIElement.VisibilityType.Visible;
    }

    /// <summary>
    /// Adds spacer to the current top margin and keeps the other sides as they are. Repeated calls
    /// accumulate: a top of 4 plus 10 gives 14, and another call with 10 gives 24.
    /// </summary>
    public void AddSpacerAbove( int spacer )
    {
        var uiEl = goPanel.GetComponent<UIElement>();
        uiEl.Margin = new RectOffset( uiEl.Margin.left, uiEl.Margin.right, uiEl.Margin.top + spacer, uiEl.Margin.bottom );
    }

    public void TrackWithTutorialArrow()
    {
        // Attaches the tutorial arrow to the parent of the type text block, on its left side.
        UITutorialArrow.Track( uiTextBlockType.Parent, UITutorialArrow.Position.Left, UITutorialArrow.ZTrack.Relative, 10 );
    }

    /// <summary>
    /// Virtual, so subclasses can replace the click behaviour. By default it opens the cartel view
    /// only when the stored ID passes Valid().
    /// </summary>
    protected virtual void OnClick( UIControl uiControl )
    {
        if (this.cartelInternalID.Valid())
        {
            MenuMode_CartelView.ShowWithCartel( this.cartelInternalID );
        }
    }
}

// Panel: PlayerInfo
public class PlayerInfoPanel
{
    // Cached GameObject
    protected GameObject goPanel;

    // Colors
    private static Color colorDefaultBkgnd = new Color32( 33,  34,  36, 255 );
    /// <summary>
    /// These are the same default and own colour pairs as the cartel panel. Here "own" means the
    /// local player.
    /// </summary>
    private static Color colorDefaultBkgndDark = new Color32( 24,  24,  24, 255 );
    private static Color colorOwnBkgnd     = new Color32( 30,  63,  74, 255 );
    private static Color colorOwnBkgndDark = new Color32( 22,  45,  53, 255 );

    // UIElements - derived
    protected UIBorder uiBorderBkgnd      = null;
    protected UIBorder uiBorderBkgndDark  = null;
    protected UIBorder uiBorderAvatarEdge = null;
    protected UIImage  uiImageAvatar      = null;
    protected UIImage  uiImageAvatarOverlay = null;
    protected UIImage  uiImageNameIcon    = null;
    protected UIImage  uiImageInfoIcon    = null;
    protected UIImage  uiImageLevelBar    = null;
    protected UITextBlock uiTextBlockLeaderboard = null;
    protected UISystemText uiSystemTextName    = null;
    protected UISystemText uiSystemTextInfo    = null;
    protected UITextBlock uiTextBlockLevel = null;
    protected UITextBlock uiTextBlockTrophies = null;
    protected UIGrid    uiGridLevel       = null;
    protected UIGrid    uiGridVIP         = null;
    protected UIImage   uiImageVIP        = null;

    /// <summary>
    /// The material and texture are built at runtime from a profile picture and belong to this
    /// panel. OnProfilePictureArrived replaces them, and DestroyAvatar destroys them.
    /// </summary>
    protected Material avatarMaterial = null;
    protected Texture2D avatarTexture = null;

    /// <summary>
    /// materialAsset holds the path of the card material that was last requested or is currently
    /// held. MaterialLoaded compares incoming loads against it, and DestroyAvatar uses it to
    /// release the reference. materialLoaded turns true once a load has been accepted.
    /// </summary>
    protected bool materialLoaded = false;
    protected string materialAsset = string.Empty;

    // XUI: Buttons
    protected XUIButton buttonMenu = new XUIButton();

    /// <summary>
    /// Instantiates the player item prefab under a stack panel and caches its named children.
    /// Unlike the cartel panel, only the child "Button: Menu" is clickable.
    /// </summary>
    public void CreateAndBind( UIStackPanel uiParent )
    {
        this.goPanel = GameObject.Instantiate( MenuController.Instance.uiPrefabs.prefabCartelPlayerItem ) as GameObject;
        UIElement me = this.goPanel.GetComponent< UIElement >();
        uiParent.AddChild( me );

        // Bind elements
        this.uiBorderBkgnd = Helper.FindInChildren<UIBorder>( this.goPanel, "Border: Bkgnd" );
        this.uiBorderBkgndDark = Helper.FindInChildren<UIBorder>( this.goPanel, "Border: Bkgnd Dark" );
        this.uiBorderAvatarEdge = Helper.FindInChildren<UIBorder>( this.goPanel, "Border: Avatar Edge" );
        this.uiImageAvatar = Helper.FindInChildren<UIImage>( this.goPanel, "Image: Avatar" );
        this.uiImageAvatarOverlay = Helper.FindInChildren<UIImage>( this.goPanel, "Image: Avatar Overlay" );
        this.uiImageNameIcon = Helper.FindInChildren<UIImage>( this.goPanel, "Image: Name Icon" );
        this.uiImageInfoIcon = Helper.FindInChildren<UIImage>( this.goPanel, "Image: Info Icon" );
        this.uiImageLevelBar =  Helper.FindInChildren<UIImage>( this.goPanel, "Image: LevelBar" );
        this.uiTextBlockLeaderboard = Helper.FindInChildren<UITextBlock>( this.goPanel, "TextBlock: Leaderboard" );
        this.uiSystemTextName = Helper.FindInChildren<UISystemText>( this.goPanel, "SystemText: Name" );
        this.uiSystemTextInfo = Helper.FindInChildren<UISystemText>( this.goPanel, "SystemText: Info" );
        this.uiTextBlockLevel = Helper.FindInChildren<UITextBlock>( this.goPanel, "TextBlock: Level" );
        this.uiTextBlockTrophies = Helper.FindInChildren<UITextBlock>( this.goPanel, "TextBlock: Trophies" );
        this.uiGridLevel = Helper.FindInChildren<UIGrid>( this.goPanel, "Grid: Level" );
        this.uiImageVIP = Helper.FindInChildren<UIImage>( this.goPanel, "Image: VIP" );   
        this.uiGridVIP = Helper.FindInChildren<UIGrid>( this.goPanel, "Grid: VIP" );

        // Bind buttons
        this.buttonMenu.Bind( Helper.FindInChildren<UIButton>( this.goPanel, "Button: Menu" ), this.OnClickMenu, XUIButton.StateType.AnimateBorderColours );
        this.buttonMenu.InstallEventHandlers();
    }

    /// <summary>
    /// Fills all the text, icons and bars. The avatar then loads asynchronously from one of two
    /// sources. With an FB login and a non-empty FB id, the profile picture is used. Otherwise, a
    /// card head material is used when the head external ID resolves to a head part. If neither
    /// applies, the avatar stays in atlas mode with its current sprite.
    /// </summary>
    public void Populate(
        MetaUTF8String playerName,
        UIAtlas playerNameIconAtlas, string playerNameIconAtlasSprite,
        MetaUTF8String playerInfoText,
        UIAtlas playerInfoIconAtlas, string playerInfoIconAtlasSprite,
        int playerXP,
        int playerTrophies,
        MetaID playerProfileID,
        string playerFaceBookID,
        int playerVIPTokens,
        int playerHeadExternalID,
        string position,
        bool showMenu )
    {
        this.uiTextBlockLeaderboard.Text = position;
        this.uiSystemTextName.Text = (string)playerName;

        if( playerNameIconAtlas != null && playerNameIconAtlasSprite != null && playerNameIconAtlasSprite.Length > 0 )
        {
            this.uiImageNameIcon.Atlas = playerNameIconAtlas;
            this.uiImageNameIcon.AtlasSprite = playerNameIconAtlasSprite;
            this.uiImageNameIcon.Visibility = UIElement.VisibilityType.Visible;
        }
        else
        {
            this.uiImageNameIcon.Visibility = UIElement.VisibilityType.Collapsed;
        }

        this.uiSystemTextInfo.Text = (string)playerInfoText;
        // The info icon follows the same visibility rule as the name icon.
        if( playerInfoIconAtlas != null && playerInfoIconAtlasSprite != null && playerInfoIconAtlasSprite.Length > 0 )
        {
            this.uiImageInfoIcon.Atlas = playerInfoIconAtlas;
            this.uiImageInfoIcon.AtlasSprite = playerInfoIconAtlasSprite;
            this.uiImageInfoIcon.Visibility = UIElement.VisibilityType.Visible;
        }
        else
        {
            this.uiImageInfoIcon.Visibility = UIElement.VisibilityType.Collapsed;
        }

        int level = 0;
        float levelProgress = 0.0f;

        // The local player is recognised by matching playerProfileID against GetAnalID. Level and
        // progress then come from the local promotion data, not from playerXP, and the panel uses
        // the highlighted colours.
        if (playerProfileID == MonoSingletonAuto<ProfileManager>.Instance.GetAnalID())
        {
            // It's the local player
            level = PlayerPromotionData.GetLevel();
            levelProgress = PlayerPromotionData.GetNormalisedLevelProgress();

            this.uiBorderBkgnd.Colour = colorOwnBkgnd;
            this.uiBorderBkgndDark.Colour = colorOwnBkgndDark;
        }
        else
        {
            // For other players, level and progress are derived from the supplied XP.
            level = PlayerPromotionData.GetLevel(playerXP);
            levelProgress = PlayerPromotionData.GetNormalisedLevelProgress(playerXP);

            this.uiBorderBkgnd.Colour = colorDefaultBkgnd;
            this.uiBorderBkgndDark.Colour = colorDefaultBkgndDark;
        }

        // Progress is clamped to 0..1. A value of 1.2 fills the bar completely, and -0.1 leaves it
        // empty.
        this.uiImageLevelBar.FillAmount = Mathf.Clamp01( levelProgress );
        // The bar tint follows the rank band computed from the level.
        this.uiImageLevelBar.TintColour = MenuMode_Helpers.GetRankColor( MenuMode_Helpers.GetRank( level ) );
        this.uiTextBlockLevel.Text = string.Format( "{0}", level );

        this.uiTextBlockTrophies.Text = string.Format( "{0}", playerTrophies );

        // When showMenu is false, the menu button is turned off.
        this.buttonMenu.SetActive(showMenu);

        this.uiImageVIP.AtlasSprite = MonoSingletonAuto<MetaVIPManager>.Instance.GetVIPLevel(playerVIPTokens).badgeSprite;
        // The VIP grid starts hidden and the level grid visible. ToggleRespectVIP swaps them
        // later.
        this.uiGridVIP.Visibility = UIElement.VisibilityType.Hidden;
        this.uiGridLevel.Visibility = UIElement.VisibilityType.Visible;

        // Avatar overlay defaults
        this.uiImageAvatar.ImageMaterial = null;
        // Before any async load, the avatar goes back to atlas mode with no material, so a reused
        // panel does not briefly show the previous player's picture. Previously loaded resources
        // are freed only by CleanUp.
        this.uiImageAvatar.Type = UIImage.ImageType.Atlas;
        this.uiBorderAvatarEdge.Visibility = UIElement.VisibilityType.Hidden;
        this.uiImageAvatarOverlay.Visibility = UIElement.VisibilityType.Hidden;

        // Requests a 128 by 128 profile picture. The result arrives later in
        // OnProfilePictureArrived.
        if( FB.IsLoggedIn && playerFaceBookID != null && playerFaceBookID != String.Empty )
        {
            ZALVATIAFacebookManager.GetProfilePicture( playerFaceBookID, 128, 128, this.OnProfilePictureArrived );
        }
        else
        {
            string avatarFriendlyID = string.Empty;

            // A head external ID of zero skips the card lookup, so no material is loaded.
            if( playerHeadExternalID != 0 )
            {
                var headCartDef = MonoSingletonAuto<CardDefinitionManager>.Instance.CardDefinitionFromExternalID( playerHeadExternalID ) as CharacterPartCardDefinition;

                // Only character part definitions whose bodyPart is "Head" supply a portrait. Any
                // other definition, or a failed cast, leaves the ID empty.
                if( headCartDef != null &&
                    headCartDef.bodyPart == "Head" )
                {
                    avatarFriendlyID = headCartDef.friendlyID;
                }
            }

            if( avatarFriendlyID != string.Empty )
            {
                // The material path is built from the friendly ID. For example, a friendly ID "X"
                // requests the file named MET_X.mat in that folder.
                string matAsset = "Assets/Interface/MetaGame_Heist/ProfilePortraits/Materials/1/MET_" + avatarFriendlyID + ".mat";
                // The path is stored before LoadAsset, so MaterialLoaded can tell whether its
                // callback still belongs to the latest request. The loaded flag is cleared until
                // that callback accepts the material.
                this.materialAsset = matAsset;
                this.materialLoaded = false;
                MonoSingletonAuto<CardMaterialManager>.Instance.LoadAsset( matAsset, MaterialLoaded, CardDefinitionManager.CardGFXType.CharHead );
            }
        }
    }

    /// <summary>
    /// Shows a coloured avatar ring. Populate hides it, so call this afterwards.
    /// </summary>
    public void PopulateAvatarEdge( Color edgeColour )
    {
        this.uiBorderAvatarEdge.Colour = edgeColour;
        this.uiBorderAvatarEdge.Visibility = UIElement.VisibilityType.Visible;
    }

    public void PopulateAvatarOverlay(UIAtlas atlas, string sprite)
    {
        this.uiImageAvatarOverlay.Atlas = atlas;
        this.uiImageAvatarOverlay.AtlasSprite = sprite;
        this.uiImageAvatarOverlay.Visibility = UIElement.VisibilityType.Visible;
    }

    /// <summary>
    /// Grows the top margin by spacer and keeps the other sides. Repeated calls accumulate.
    /// </summary>
    public void AddSpacerAbove( int spacer )
    {
        var uiEl = goPanel.GetComponent<UIElement>();
        uiEl.Margin = new RectOffset( uiEl.Margin.left, uiEl.Margin.right, uiEl.Margin.top + spacer, uiEl.Margin.bottom );
    }

    /// <summary>
    /// Shows the VIP grid in place of the level grid when vip is true. When the badge sprite is
    /// empty, the level grid stays visible whatever is passed.
    /// </summary>
    public virtual void ToggleRespectVIP(bool vip)
    {
        if (this.uiImageVIP.AtlasSprite == String.Empty)
        {
            vip = false;
        }

        this.uiGridVIP.Visibility = vip ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Hidden;
        this.uiGridLevel.Visibility = vip ? UIElement.VisibilityType.Hidden : UIElement.VisibilityType.Visible;
    }

    /// <summary>
    /// Virtual teardown. Call it before repopulating or discarding the panel, so that runtime
    /// materials and card asset references are released.
    /// </summary>
    public virtual void CleanUp()
    {
        // DestroyAvatar so re-population doesn't stack avatar materials and we can unload the asset
        this.DestroyAvatar();
    }

    /// <summary>
    /// Destroys any previous runtime material and texture, then wraps the received texture in a new
    /// material built from the named GUI shader. The material is named after the result text and
    /// the avatar switches to material mode.
    /// </summary>
    private void OnProfilePictureArrived( FBResult result )
    {
        if( this.avatarMaterial != null )
            UnityEngine.Object.Destroy( this.avatarMaterial );
        if( this.avatarTexture != null )
            UnityEngine.Object.Destroy( this.avatarTexture );
        this.avatarTexture = result.Texture;
        this.avatarMaterial = new Material( Shader.Find( "ZALVATIA/GUI/Diffuse" ) );
        this.avatarMaterial.name = result.Text;
        this.avatarMaterial.mainTexture = this.avatarTexture;

        this.uiImageAvatar.ImageMaterial = this.avatarMaterial;
        this.uiImageAvatar.Type = UIImage.ImageType.Material;
    }

    /// <summary>
    /// Destroys the runtime material and texture and releases the card asset reference through
    /// RemoveAsset when a path is held. It then empties the path, so a load callback that arrives
    /// later no longer matches and is ignored.
    /// </summary>
    private void DestroyAvatar()
    {
        if( this.avatarMaterial != null )
        {
            UnityEngine.Object.Destroy( this.avatarMaterial );
            this.avatarMaterial = null;
        }

        if( this.avatarTexture != null )
        {
            UnityEngine.Object.Destroy( this.avatarTexture );
            this.avatarTexture = null;
        }

        if( this.materialAsset != string.Empty )
        {
            MonoSingletonAuto<CardMaterialManager>.Instance.RemoveAsset( this.materialAsset );
        }
        this.materialAsset = string.Empty;

        this.uiImageAvatar.Type = UIImage.ImageType.Atlas;
    }

    /// <summary>
    /// Callback for the card material load, with three outcomes. A path that no longer matches
    /// materialAsset, compared ordinally and ignoring case, is dropped. A missing asset is unloaded
    /// and its loading flag cleared. A loaded asset is referenced through AddAsset and assigned to
    /// the avatar.
    /// </summary>
    private void MaterialLoaded( AssetRef aref )
    {
        // Have we been removed or replaced since being loaded?
        if( !string.Equals( this.materialAsset, aref.AssetPath, StringComparison.OrdinalIgnoreCase ) )
        {
            return;
        }
        if( aref.Asset == null )
        {
            // Not in memory so release
            MonoSingletonAuto<CardMaterialManager>.Instance.UnLoadAsset( aref.AssetPath );
            MonoSingletonAuto<CardMaterialManager>.Instance.ClearLoadingFlag( aref.AssetPath );
            return;
        }

        {
            // In memory, so add the path to trigger a refCount++ so it doesn't get unloaded
            bool bAssetAdded = MonoSingletonAuto<CardMaterialManager>.Instance.AddAsset( aref.AssetPath );

            // If AddAsset refuses the path, the material is unloaded instead of shown, and
            // materialLoaded stays false.
            if( bAssetAdded )
            {
                // The stored path is taken from the asset reference, which can differ from the
                // requested path only in letter case.
                this.materialAsset = aref.AssetPath;
                this.materialLoaded = true;

                this.AssignMaterial( aref );
            }
            else
            {
                // It's no longer required
                MonoSingletonAuto<CardMaterialManager>.Instance.UnLoadAsset( aref.AssetPath );
            }
        }
    }

    /// <summary>
    /// Puts the loaded asset on the avatar in material mode. The cast yields a null material if the
    /// asset is not a Material.
    /// </summary>
    private void AssignMaterial( AssetRef aref )
    {
        {
            this.uiImageAvatar.ImageMaterial = aref.Asset as Material;
            this.uiImageAvatar.Type = UIImage.ImageType.Material;
        }
    }

    /// <summary>
    /// An empty handler for the menu button. Subclasses override it to give the button its
    /// behaviour.
    /// </summary>
    protected virtual void OnClickMenu( UIControl uiControl )
    {

    }
}
