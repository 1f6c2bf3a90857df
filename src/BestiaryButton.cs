/*
 * Lets a button show a selected state by swapping its background and icon colors, and lets its
 * icon and interactivity be changed. The colors set up in the scene are the ones it swaps.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BestiaryButton : MonoBehaviour
{
    public Image bgImage;
    public Image iconImage;
    
    private Color _iconColor;
    private Color _bgColor;
    
    private bool _initDone = false;
    
    void Start()
    {
        init();
    }
    
    /// <summary>
    /// Records the scene colors once. select and deselect also call this, so the colors are
    /// captured correctly even when they run before Start.
    /// </summary>
    private void init()
    {
        if(!_initDone)
        {
            _initDone = true;
            _bgColor = bgImage.color;
            _iconColor = iconImage.color;
        }
    }
    
    public void select()
    {
        init();
        // Selected means the stored colors are swapped: the icon takes the background color and
        // the background takes the icon color. deselect puts them back.
        iconImage.color = _bgColor;
        bgImage.color = _iconColor;
    }
    
    public void deselect()
    {
        init();
        iconImage.color = _iconColor;
        bgImage.color = _bgColor;
    }
    
    public void swapIcon(Sprite icon, bool disabled)
    {
        iconImage.sprite = icon;
        GetComponent<Button>().interactable = !disabled;
    }
}
