/*
 * Applies a world-transform change to the canvas: the constructor reads a matrix and a mode and
 * skips trailing bytes, and Render folds that matrix into the canvas matrix according to the mode.
 */
using EVRALIX.Draw.EMF;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    public class EMR_ModifyWorldTransform : EMFRecord
    {
        public override RecordType RecordType => RecordType.EMR_MODIFYWORLDTRANSFORM;

        public SKMatrix Transform { get; set; }
        public ModifyWorldTransformMode Mode { get; set; }

        public EMR_ModifyWorldTransform(EMFReader reader, int Length)
        {
            Transform = reader.ReadMatrix();
            Mode = (ModifyWorldTransformMode)reader.ReadInt32();

            // 36 is the 8-byte header, the 4-byte mode and, by subtraction, 24 bytes for the
            // matrix; a longer record's tail is discarded so the next record starts aligned.
            int offset = 36;
            if (offset < Length)
                reader.ReadBytes(Length - offset);
        }

        public override void Render(EMFImage emf)
        {
            if (emf.Canvas == null)
                return;

            SKMatrix matrix = Transform;

            // A mode outside these four cases leaves the canvas matrix unchanged.
            switch (Mode)
            {
                case ModifyWorldTransformMode.Identity:
                    // Reset transform
                    emf.ResetTransform();
                    break;

                case ModifyWorldTransformMode.LeftMultiply:
                    // Multiply new transform by existing
                    emf.Canvas.Concat(ref matrix);
                    break;

                case ModifyWorldTransformMode.RightMultiply:
                    // Multiply existing transform by new
                    SKMatrix current = emf.Canvas.TotalMatrix;
                    // Here Transform comes before the current matrix, while canvas Concat in
                    // LeftMultiply puts it after, so the two modes differ whenever the matrices do
                    // not commute.
                    SKMatrix combined = SKMatrix.Concat(matrix, current);
                    emf.Canvas.SetMatrix(ref combined);
                    break;

                case ModifyWorldTransformMode.Set:
                    // Set transform directly
                    emf.ResetTransform();
                    emf.Canvas.Concat(ref matrix);
                    break;
            }
        }

        public override string ToString()
        {
            return "Modify World Transform = " + Mode.ToString() + this.Transform.ToString();
        }
    }
}
