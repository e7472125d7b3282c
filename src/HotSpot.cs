/*
 * Plain data holder: a position, two angles, a scale and a filled flag.
 */
using System;

public class HotSpot
{
    public float x;
    public float y;

    public int angle1;
    public int angle2;

    public int scale;

    public Boolean filled;
}
