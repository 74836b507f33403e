/*
 * Values are implicit and count from 0 in declaration order: Flys is 0, Teleport is 1 and
 * PfxChromaticAberration is 35. Adding, removing or moving a member therefore renumbers every
 * member after it and shifts the meaning of any value stored as a number.
 */
namespace Game
{
    /// <summary>
    /// Catalogue effect kinds; EffectsController maps each to its start routine.
    /// </summary>
    public enum EffectTypes
    {
        Flys,
        Teleport,
        SpeedChange,
        Push,
        Beans,
        Crys,
        Hearts,
        VfxCompression,
        VfxFire,
        VfxFrosen,
        VfxIce,
        VfxJelly,
        VfxNewTeleportation,
        VfxPlasmaRainbow,
        VfxStone,
        VfxHologram,
        VfxNegative,
        VfxSmokeSig,
        VfxSmokePipe,
        VfxSmokeVape,
        VfxWaterfall,
        Pfx3DShield,
        PfxBrokenScreen,
        PfxDistortionBigFace,
        PfxDistortionDream,
        PfxDistortionDream2,
        PfxDistortionLens,
        PfxDistortionTwist,
        PfxDrunk,
        PfxDrunk2,
        PfxFocus,
        PfxFunk,
        PfxVisionRainbow,
        PfxDrawingBlue,
        PfxAdjustPre,
        PfxChromaticAberration
    }
}
