/*
 * Colours a button's child Image on pointer hover and exit, and plays a short shrink-and-return
 * tween on click. ChangeButtonColor can swap the active and hover colours at runtime.
 * ReverButtonColor restores the colours captured in Awake, and it also runs whenever the component
 * is disabled. The tween is built once in Awake, paused and kept alive, so each click can restart
 * it; OnDestroy kills it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using DG.Tweening;

public class ComponentButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{

    public enum STATE
    {
        Active,
        Inactive
    }

    public STATE state;

    public Color colorActive;
    public Color colorActiveHover;
    public Color colorInactive;

    private Color cachedColorActive;
    private Color cachedColorActiveHover;
    private Tween animation_scaleOnClick;
    private bool isHovered;

    public void OnPointerEnter(PointerEventData eventData)
    {
        this.Enter();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.Exit();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        this.Click();
    }

    /// <summary>
    /// colors needs at least two entries: [0] becomes the active colour and [1] the hover colour.
    /// The isHovered flag picks which one is shown at once.
    /// </summary>
    public void ChangeButtonColor(Color[] colors) {
        this.colorActive = colors[0];
        this.colorActiveHover = colors[1];
        Image component = base.GetComponentInChildren<Image>();
        component.color = (this.isHovered ? this.colorActiveHover : this.colorActive);
    }

    public void ReverButtonColor() {
        this.colorActive = this.cachedColorActive;
        this.colorActiveHover = this.cachedColorActiveHover;
        Image component = base.GetComponentInChildren<Image>();
        component.color = (this.isHovered ? this.colorActiveHover : this.colorActive);
    }

    private void Awake()
    {
        // Two yoyo loops of 0.12s scale to 0.9 and back, about 0.24s in all. SetUpdate(true) runs
        // the tween on unscaled time, so it still plays while Time.timeScale is 0.
        this.animation_scaleOnClick = base.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.12f).SetLoops(2, LoopType.Yoyo).Pause().SetAutoKill(false).SetUpdate(true).OnKill(delegate {
            this.animation_scaleOnClick = null;
        });
        // These copies are taken before any ChangeButtonColor call, so ReverButtonColor can return
        // to the inspector colours.
        this.cachedColorActive = this.colorActive;
        this.cachedColorActiveHover = this.colorActiveHover;
    }

    private void Enter()
    {
        // An inactive button ignores hover, so isHovered stays false and a later swap shows the
        // plain active colour.
        if(this.state == ComponentButton.STATE.Inactive)
            return;

        Image component = base.GetComponentInChildren<Image>();
        component.color = this.colorActiveHover;
        this.isHovered = true;
    }

    private void Exit()
    {
        Image component = base.GetComponentInChildren<Image>();
        // On exit a button that isn't Active shows colorInactive instead of the active colour.
        component.color = ((this.state != ComponentButton.STATE.Active) ? this.colorInactive : this.colorActive);
        this.isHovered = false;
    }

    private void Click()
    {
        // Restart rewinds and replays from the start, so rapid clicks restart the bounce rather
        // than stacking scales.
        this.animation_scaleOnClick.Restart(true, -1f);
    }

    private void OnDisable()
    {
        this.ReverButtonColor();
    }

    private void OnDestroy()
    {
        this.animation_scaleOnClick.Kill(false);
    }
}
