/*
 * Hooks the first HUD_PressHandlingSimple found among this object's children so that pressing it
 * calls LevelController.PauseGame.
 */
using UnityEngine;

public sealed class HUD_3DPauseButton : HUD_ElementBase
{
    private void Awake()
    {
    }

    protected override void Start()
    {
        InitButtons();
    }

    private void Update() 
    {
       
    }

    // used to show or hide the displayed HUD
    public override void Show(bool show)
    {
        base.Show(show);
    }

    private void InitButtons()
    {
        HUD_PressHandlingSimple pauseButton = gameObject.GetComponentInChildren<HUD_PressHandlingSimple>();
        // Events are reset before the handler is added, and it is hooked to the press event rather
        // than release.
        pauseButton.ResetAllEvents();
        pauseButton.onPressEvent += OnReleasePause;
    }

    private void OnReleasePause(HUD_PressHandlingSimple hudPress)
    {
       LevelController.PauseGame();
    }

   
    
}
