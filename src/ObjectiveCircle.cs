/*
 * Draws a ring of radius Radius with a LineRenderer and reacts to the player found by the "Player"
 * tag. Points near the player bulge upward. Stepping inside the ring starts an iTween value tween
 * that calls updateLineRendererAnimation to widen and recolour the line. Leaving the ring or dying
 * reverses the tween unless canBeDeactivated is false. Shrink starts a per-frame radius decrease
 * that rebuilds the points, and at zero radius it turns off the line and this component.
 */
using UnityEngine;

public class ObjectiveCircle : MonoBehaviour
{
    public float Radius = 6.0f;
    public bool canBeDeactivated = true;

    private GameObject _player;
    private HealthHandler _playerHealthHandler;
    private Vector3[] _positions;
    private LineRenderer _lineRenderer;
    private int _numberOfSegments;
    private bool _isShrinking;

    private float _effectHeight = 2.0f;
    private Color _inactiveCircleColor;
    private Color _activeCircleColor = new Color(1.0f, 1.0f, 1.0f, 0.6f);
    private bool _isActive;
    private float _currentLineAnimationValue;
    private float _lineAnimationTime = 0.5f;
    private float _shrinkingSpeed = 5f;
    private float _targetRadius;


    protected virtual void Start ()
    {
        // Point count grows with the radius: Radius 6 gives 10*6+10 = 70 segments and 71 stored
        // points, the extra point repeating the first so the line closes.
        _numberOfSegments = 10 * Mathf.FloorToInt(Radius) + 10;
        _positions = new Vector3[_numberOfSegments + 1];

        for (int i = 0; i <= _numberOfSegments; i++)
        {
            // Each point is an offset from the object's position, rotated about the vertical axis
            // from transform.forward and lifted 0.25 above it.
            Vector3 pos = Quaternion.AngleAxis(360.0f * ( (float)i / (float)_numberOfSegments ), Vector3.up) * transform.forward * Radius + Vector3.up * 0.25f;
            _positions[i] = pos;
        }

        _lineRenderer = GetComponent<LineRenderer>();        
        _lineRenderer.numPositions = _numberOfSegments + 1;
        _lineRenderer.SetPositions(_positions);
        // The renderer's colour at startup becomes the inactive colour that the tween fades from
        // and back to.
        _inactiveCircleColor = _lineRenderer.startColor;

    }

    protected virtual void Update()
    {
        // The lookup repeats every frame until both the player and its HealthHandler are found,
        // and the proximity logic waits until then.
        if(_player == null || _playerHealthHandler == null)
        {
            _player = GameObject.FindWithTag("Player"); 
            
            
            if ( _player ) 
            {               
                _playerHealthHandler = _player.GetComponent<HealthHandler>();
            }
        }
        else
        {
            // Work only runs inside an outer band of Radius + _effectHeight, 8 units with the
            // defaults, so activation and deactivation are also only checked there.
            if(Vector3.Distance(_player.transform.position, this.transform.position) <= Radius + _effectHeight && _lineRenderer.enabled )
            {
                for (int i = 0; i <= _numberOfSegments; i++)
                {
                    Vector3 tempPos = new Vector3(_positions[i].x, 0, _positions[i].z);

                    // Squared distance from the player to the point's ground position, so the
                    // comparison with _effectHeight (2) covers about 1.41 units.
                    float distance = ( this.transform.position + tempPos - _player.transform.position ).sqrMagnitude ;

                    if (distance < _effectHeight)
                    {
                        // Closer points rise more: a squared distance of 0.5 gives a height of
                        // 0.25 + (2 - 0.5) = 1.75.
                        _positions[i].y = 0.25f + (_effectHeight - distance);
                    }
                    else
                    {
                        _positions[i].y = 0.25f;
                    }
                }
                _lineRenderer.SetPositions(_positions);

                transform.rotation = Quaternion.Euler(Vector3.zero);

                // Activation needs the player inside the real radius and alive. The _isActive
                // guard keeps the tween from restarting every frame.
                if(Vector3.Distance(_player.transform.position, this.transform.position) <= Radius && !_playerHealthHandler.isDead())
                {
                    if(!_isActive)
                    {
                        activate();
                    }
                }
                else if(_isActive && canBeDeactivated)
                {
                    deactivate();
                }
            }
        }

        if (_isShrinking)
        {
            // Radius drops at _shrinkingSpeed units per second and can step slightly below
            // _targetRadius on the last frame. The segment count from Start is kept, so only the
            // spacing between points changes.
            if (Radius >= _targetRadius)
            {
                Radius -= _shrinkingSpeed * Time.deltaTime;
                calculateCirclePoints();
                _lineRenderer.SetPositions(_positions);
            }
            if (Radius <= 0)
            {
                _lineRenderer.enabled = false;
                this.enabled = false;
            }
        }
    }

    private void deactivate()
    {
        _isActive = false;
        // Stopping the running tween first lets the new one start from _currentLineAnimationValue,
        // so a reversal halfway continues smoothly instead of jumping.
        iTween.Stop(this.gameObject);
        iTween.ValueTo(gameObject,
            iTween.Hash("from", _currentLineAnimationValue,
                        "to", 0.0f,
                        "time", _lineAnimationTime,
                        "onupdate", "updateLineRendererAnimation"));
    }

    private void activate()
    {
        _isActive = true;
        iTween.Stop(this.gameObject);
        // iTween calls the onupdate method by its name string, so renaming
        // updateLineRendererAnimation would stop the animation.
        iTween.ValueTo(gameObject,
            iTween.Hash("from", _currentLineAnimationValue,
                        "to", 1.0f,
                        "time", _lineAnimationTime,
                        "onupdate", "updateLineRendererAnimation"));
    }

    protected void updateLineRendererAnimation( float value )
    {
        _currentLineAnimationValue = value;
        // value runs from 0 to 1: 0.5 gives width 0.15 and a colour halfway between inactive and
        // active.
        float width = Mathf.Lerp( 0.1f, 0.2f, value);
        _lineRenderer.endWidth = width;
        _lineRenderer.startWidth = width;
        Color c = Color.Lerp( _inactiveCircleColor, _activeCircleColor, value);
        _lineRenderer.endColor = c;
        _lineRenderer.startColor = c;     
    }
	
    private void calculateCirclePoints()
    {
        for (int i = 0; i <= _numberOfSegments; i++)
        {
            Vector3 pos = Quaternion.AngleAxis(360.0f * ((float)i / (float)_numberOfSegments), Vector3.up) * transform.forward * Radius + Vector3.up * 0.25f;
            _positions[i] = pos;
        }
    }

    public void SetActiveColor(Color activeColor)
    {
        // The new colour shows at the next tween update, not immediately.
        _activeCircleColor = activeColor;
    }

    /// <summary>
    /// With the default target of 0, the ring shrinks until Update disables it.
    /// </summary>
    public void Shrink( float radius = 0.0f)
    {
        _isShrinking = true;
        _targetRadius = radius;
    }

    public bool isActivated()
    {
        return _isActive;
    }
}
