/*
 * Extends ICancelHandler with a cancel event, with sprite, color and trigger settings for a
 * disabled highlighted state, and with per-direction automatic navigation flags.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rewired.UI.ControlMapper {
    public interface ICustomSelectable : ICancelHandler {

        event UnityAction CancelEvent;

        Sprite disabledHighlightedSprite { get; set; }
        Color disabledHighlightedColor { get; set; }
        string disabledHighlightedTrigger { get; set; }

        bool autoNavUp { get; set; }
        bool autoNavDown { get; set; }
        bool autoNavLeft { get; set; }
        bool autoNavRight { get; set; }
    }
}
