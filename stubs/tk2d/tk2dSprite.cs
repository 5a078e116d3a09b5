// Stand-in for 2D Toolkit (tk2dSprite, a Unity plug-in): not tk2d's code; written for this project so it runs without Unity.
public class tk2dSprite : tk2dBaseSprite
{
}
