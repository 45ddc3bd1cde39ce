/*
 * Declares a single-method contract for objects that receive a GameObject handed over as the tab
 * focus.
 */
using UnityEngine;

public interface INeedFocusFromTab
{
	void SetFocusFromTab(GameObject focus);
}
