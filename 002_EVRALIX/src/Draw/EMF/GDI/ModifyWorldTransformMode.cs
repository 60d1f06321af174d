namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// How EMR_MODIFYWORLDTRANSFORM changes the world transform ([MS-EMF] 2.1.24).
    /// </summary>
    public enum ModifyWorldTransformMode
    {
        Identity = 1,
        LeftMultiply = 2,
        RightMultiply = 3,
        Set = 4
    }
}
