/// <summary>
/// Three surface modes with explicit values 0, 1 and 2; opaque is the default.
/// </summary>
public enum SurfaceMode
{
    opaque = 0,
    transparent = 1,
    busy = 2
}
