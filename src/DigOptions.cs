/*
 * Values passed by SendMessage from DigSphere to each tile's Dig: the world position of the dig,
 * the radius in pixels (x for circular digs, y for the pick's half height), the ability, and, for
 * Pick, a direction sign and the x of the other end.
 */
using UnityEngine;

public struct DigOptions
{
    public Vector2 position;
    public float lPosX;
    public float lPosY;
    public Vector2 radius;
    public AbilityType typeOfAbility;
    public int direction;
    /// <summary>
    /// A C# struct constructor must assign every field, so the fields a circular dig does not use
    /// are set to 0.
    /// </summary>
    public DigOptions(float posX, float posY, int radX, int radY, AbilityType typeAbility)
    {
        this.position.x = posX;
        this.position.y = posY;
        this.radius.x = radX;
        this.radius.y = radY;
        this.typeOfAbility = typeAbility;
        this.direction = 0;
		this.lPosX = this.lPosY = 0;
    }
    public DigOptions(float posX, float posY, int radX, int radY, AbilityType typeAbility, int _direction, float _lPosX, float _lPosY)
    {
        this.position.x = posX;
        this.position.y = posY;
        this.radius.x = radX;
        this.radius.y = radY;
        this.typeOfAbility = typeAbility;
        this.direction = _direction;
        this.lPosX = _lPosX;
		this.lPosY = _lPosY;
    }
}
