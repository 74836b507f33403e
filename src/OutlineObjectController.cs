/*
 * Draws a hover highlight on a sprite object: OutlineEnter grows the spread of every outline
 * effect in outlines from 0 to widthOutline over 0.1 seconds, and OutlineExit shrinks it back to 0
 * and then switches the effects off. Two flags pair the calls: _isEnter lets an exit run only
 * after an enter, and _done blocks a new enter until a full exit has finished. _done is set when
 * the grow sequence starts and cleared when the shrink sequence completes. For emoji ids
 * registered through AddDamageEmoji, the separate selection sprite is shown instead of the
 * outline.
 */
using System.Collections.Generic;
using UnityEngine;
using Game;
using DG.Tweening;

public class OutlineObjectController : MonoBehaviour
{
    public _2dxFX_Outline[] outlines;

    /// <summary>
    /// Target spread that OutlineEnter tweens to; OutlineExit always tweens back to 0.
    /// </summary>
    public float widthOutline = 2;
    float _checkInterval = 2;
    bool _enabled = true;

    /// <summary>
    /// Unique ids of emoji items that show the selection sprite rather than the outline; as a set,
    /// adding an id twice has no effect, and ResetDamageEmojies empties it.
    /// </summary>
    HashSet<int> _damageEmojies = new HashSet<int>();

    [SerializeField]
    SpriteRenderer _selectionObject;

    public SpriteRenderer SelectionObject
    {
        get
        {
            return _selectionObject;
        }
    }

    #region  BaseObject
	private void OnDestroy()
	{
        // Completes and kills the tweens whose target is this transform when the object is
        // destroyed.
        this.gameObject.transform.DOKill(true);
	}

    #endregion
    public bool Enabled
    {
        get
        {
            return _enabled;
        }
        set
        {
            _enabled = value;
        }
    }

    public void ResetDamageEmojies()
    {
        _damageEmojies.Clear();
    }

    public void AddDamageEmoji(int damageEmojiId)
    {
        _damageEmojies.Add(damageEmojiId);
    }

    bool _isEnter;
    /// <summary>
    /// Stays true from the start of the grow sequence until the shrink sequence completes, so an
    /// enter that arrives during the shrink is ignored.
    /// </summary>
    bool _done;
    public void OutlineEnter(EmojiItem emojiItem)
    {
        if (!_enabled) return;

        if (_done) return;
        _isEnter = true;

        // With a selection sprite present, a registered damage emoji only shows that sprite and
        // skips the tween; otherwise an empty outlines array ends the call here.
        if (this.SelectionObject != null && this.SelectionObject.sprite != null)
        {
            if (_damageEmojies.Contains(emojiItem.uniqueId))
            {
                this.SelectionObject.gameObject.SetActive(true);
                return;
            }
            else
            {
                if (outlines.Length == 0) return;
            }
        }

        Sequence seq = DOTween.Sequence();
        // Resetting the spread to 0 before enabling makes every outline grow from nothing, even if
        // an earlier exit left a partial value.
        seq.OnStart(() =>
        {
            _done = true;
            for (int i = 0; i < outlines.Length; i++)
            {
                if (outlines[i] != null)
                {
                    outlines[i]._OutLineSpread = 0;
                    outlines[i].enabled = true;
                }
            }
        });

        seq.OnComplete(() =>
        {

        });

        for (int i = 0; i < outlines.Length; i++)
        {
            var ind = i;
            _2dxFX_Outline outlinesObj = outlines[ind];
            if (outlinesObj != null)
            {
                // The first tween is appended and the rest are joined at the same time position,
                // so all outlines grow in parallel over one 0.1 s span rather than one after
                // another.
                if (ind == 0)
                {
                    seq.Append(DOTween.To(() => { return outlinesObj._OutLineSpread; },
                    it => outlinesObj._OutLineSpread = it, widthOutline, 0.1f));
                }
                else
                {
                    seq.Join(DOTween.To(() => { return outlinesObj._OutLineSpread; },
                    it => outlinesObj._OutLineSpread = it, widthOutline, 0.1f));
                }
            }
        }
    }

    public void OutlineExit()
    {

        if (!_enabled) return;
        if (!_isEnter) return;

        _isEnter = false;

        // The selection sprite is hidden whichever path OutlineEnter took, and with no outlines
        // the exit stops after that.
        if (this.SelectionObject != null && this.SelectionObject.sprite != null)
        {
            this.SelectionObject.gameObject.SetActive(false);
            if (outlines.Length == 0) return;
        }

        Sequence seq = DOTween.Sequence();


        seq.OnStart(() =>
        {

        });

        Debug.Log("OutlineExit");

        // Outlines are disabled and _done cleared only after the shrink finishes, so no enter can
        // begin until then.
        seq.OnComplete(() =>
        {
            _done = false;
            for (int i = 0; i < outlines.Length; i++)
            {
                if (outlines[i] != null)
                {
                    outlines[i].enabled = false;
                }
            }
        });

        for (int i = 0; i < outlines.Length; i++)
        {
            var ind = i;
            _2dxFX_Outline outlinesObj = outlines[ind];
            if (outlinesObj != null)
            {
                if (ind == 0)
                {
                    seq.Append(DOTween.To(() => { return outlinesObj._OutLineSpread; },
                    it => outlinesObj._OutLineSpread = it, 0, 0.1f));
                }
                else
                {
                    seq.Join(DOTween.To(() => { return outlinesObj._OutLineSpread; },
                    it => outlinesObj._OutLineSpread = it, 0, 0.1f));
                }
            }
        }
    }
}
