/*
 * Holds one timed buff or debuff: its type, optional keyed values and the remaining time, which
 * Progress counts down.
 */
using System.Collections.Generic;

public class BuffDebuff
{
    public string name;
    public float maxtime;
    public float time;
    public TYPE buffType;
    public bool ended;
    public Dictionary<VALUE_TYPE, object> buffValues;

    public BuffDebuff(TYPE _buffType, string _name, float _time, Dictionary<VALUE_TYPE, object> _buffValues = null)
    {
        buffType = _buffType;
        maxtime = _time;
        time = _time;
        name = _name;
        ended = false;
        buffValues = _buffValues;
    }

    /// <summary>
    /// Only positive time counts down, so a buff made with zero or negative time never sets ended;
    /// FollowerGirl's SHIELDED buff uses -1.
    /// </summary>
    public void Progress(float dt)
    {
        if (time > 0)
        {
            time -= dt;
            if (time <= 0)
            {
                ended = true;
            }
        }
    }

    public enum TYPE : int
    {
        SHOOTING_SPEED_CHANGE,
        INVULNERABLE,
        MOVESPEED_CHANGE,
        DAMAGE_BUFF,
        SHIELDED,
        MOVESPEED_CHANGE_ASSASSIN
    }

    public enum VALUE_TYPE : int
    {
        BUFF_SPEED_KEY,
        BUFF_DAMAGE_KEY,
    }
}
