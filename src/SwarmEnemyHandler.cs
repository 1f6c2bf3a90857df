/*
 * Enlarges the object while this component is enabled and attaches a skull sprite child to it. On
 * disable it restores the stored scale, destroys the sprite and then removes the component itself.
 */
using UnityEngine;

public class SwarmEnemyHandler : MonoBehaviour {
	
	Vector3 _orginalScale;
    GameObject _skullSprite;
    float _sizeGrowth = 1.2f;
    
    void Awake()
    {
        _orginalScale = transform.localScale;
    }

    void OnEnable()
    {
        setSizeGrowth(_sizeGrowth);
        _skullSprite = Instantiate(Resources.Load ("Prefabs/LevelPieces/Objectives/SwarmSkullSprite"), transform) as GameObject;
        // Dividing by the growth factor cancels the parent's enlargement. With growth 1.2, a
        // sprite of scale 1 gets a local scale of about 0.83, so its world size stays unchanged.
        _skullSprite.transform.localScale = _skullSprite.transform.localScale / _sizeGrowth;
    }

    void OnDisable()
    {
        transform.localScale = _orginalScale;
        Destroy(_skullSprite);
        Destroy(this);
    }

    public void setSizeGrowth(float size)
    {
        _sizeGrowth = size;
        transform.localScale = _orginalScale * _sizeGrowth;
    }

}
