/*
 * Base class for production objects; its CheckProduction(day, time, checkOnly) does nothing unless
 * a subclass overrides it.
 */
using UnityEngine;

public class Machine : Objects
{
    public virtual void CheckProduction(int day, int time, bool checkOnly = false)
    {
    }
}
