/*
 * Enlarges a skill element while the pointer is over it and shrinks it back on exit, using paused,
 * reusable DOTween scale tweens that run on unscaled time. A static list and a static
 * current-hovered reference are shared by all instances, so hovering one element un-hovers the
 * ones highlighted before it. On exit, the image color is set from the style according to the
 * Active or Inactive state.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Quavetro.Game.UI.Hero
{
public class ComponentDecorateSkill : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public int index, row;
    public StyleSkillUI style;

    public States state;
    public enum States
    {
        Inactive,
        Active,
    }

    private Tween animation_select, animation_deselect;
    private static List<ComponentDecorateSkill> highlighted = new List<ComponentDecorateSkill>();
    private static ComponentDecorateSkill currentHovered;

    private void Awake()
    {
        // style must already be assigned, since it is used before anything else.
        style.Setup(this);

        // OnKill nulls the field, so the reference is not left pointing at a killed tween.
        animation_select = transform.DOScale(Vector3.one * 1.2f, 0.2f).SetAutoKill(false).SetEase(Ease.InOutSine).SetUpdate(true).OnKill(() => { animation_select = null; }).Pause<Tweener>();
        animation_deselect = transform.DOScale(Vector3.one, 0.1f).SetAutoKill(false).SetEase(Ease.InOutSine).SetUpdate(true).OnKill(() => { animation_deselect = null; }).Pause<Tweener>();
    }

    public void Hover()
    {
        // Items that are already highlighted are un-hovered before this one is added and becomes
        // the current hover.
        for (int i = 0; i < highlighted.Count; ++i)
        {
            var skillComponent_2 = highlighted[i];
            if (skillComponent_2 == null || skillComponent_2.gameObject == null) continue;
            skillComponent_2.UnHover();
        }
        highlighted.Add(this);
        currentHovered = this;

        // The shrink is paused before the grow restarts so the two tweens do not fight over the
        // scale.
        animation_deselect.Pause();
        animation_select.Restart();

        var Image = GetComponent<Image>();
        Image.color = Color.white;
        // Also makes this object the EventSystem's selected object.
        EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public void UnHover()
    {
        // Only the instance that is the current hover plays the shrink animation.
        if (currentHovered == this)
        {
            animation_select.Pause();
            animation_deselect.Restart();
        }
        highlighted.Remove(this);
        currentHovered = null;
        UpdateState();
    }

    public void UpdateState()
    {
        var Image = GetComponent<Image>();
        var color = Color.white;
        // Picks the style color for the state; any other value stays white.
        switch (state)
        {
            case States.Active:
                color = style.colorActive;
                break;
            case States.Inactive:
                color = style.colorInactive;
                break;
        }
        Image.color = color;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        this.Hover();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.UnHover();
    }

    private void OnDestroy()
    {
        animation_select.Kill();
        animation_deselect.Kill();
        highlighted.Clear();
    }
}
}
