/*
 * Recolours symbols by object status in two parallel ways. GetColorMatrix builds a 20-entry float
 * matrix (four rows of five) for a matrix-based colour filter, and FilterRGB maps a single packed
 * ARGB value directly. Both start from a weighted grayscale intensity (0.3 red, 0.59 green, 0.11
 * blue) and then tint or shift it according to Status. Status is the only state and starts at
 * Default, where IsApplied is false and FilterRGB returns its input unchanged.
 */
using EVRALIX.Draw.EMF.GDI.BitmapRecords;
using EVRALIX.Project.Types;

namespace EVRALIX.Project.Design.symbols
{
    public class StatusColorFilter : AppliedColorFilter
    {
        /// <summary>
        /// Only Default means no recolouring, so every other status, Unknown included, counts as
        /// applied.
        /// </summary>
        public override bool IsApplied => Status != ObjectStatus.Default;

        public ObjectStatus Status { get; set; }

        public StatusColorFilter()
        {
            Status = ObjectStatus.Default;
        }

        public override float[] GetColorMatrix()
        {
            const float redMask = 0.3f;
            const float greenMask = 0.59f;
            const float blueMask = 0.11f;

            // In the base matrix each of the first three rows repeats one weight across its first
            // three columns, index 18 holds 1.0 on the alpha diagonal, and the last entry of every
            // row starts at zero. The cases below overwrite single entries of this newly created
            // array, so each call returns an independent matrix.
            float[] colorMatrix = {
                redMask, redMask, redMask,   0f, 0f,
                greenMask, greenMask, greenMask,   0f, 0f,
                blueMask, blueMask, blueMask,   0f, 0f,
                   0.0f, 0.0f, 0.0f, 1.0f, 0.0f
            };

            switch (Status)
            {
                // Unknown keeps the plain weighted matrix, which is the same result as any status
                // not listed.
                case ObjectStatus.Unknown:
                    break;
                case ObjectStatus.NotInScope:
                    // Indices 4, 9 and 14 are the last entries of the first three rows; here each
                    // one gets -0.3 × 255 = -76.5.
                    colorMatrix[0 + 4] = -0.3f * 255.0f;
                    colorMatrix[5 + 4] = -0.3f * 255.0f;
                    colorMatrix[10 + 4] = -0.3f * 255.0f;
                    break;
                case ObjectStatus.Good:
                    // Good rewrites the second row so that its middle entry is 1.0, then sets a
                    // larger negative last entry of -0.6 × 255 = -153 in each of the first three
                    // rows.
                    colorMatrix[5] = greenMask;
                    colorMatrix[6] = 1.0f;
                    colorMatrix[7] = 0.59f;
                    colorMatrix[8] = 0.0f;
                    colorMatrix[9] = 0.0f;
                    colorMatrix[0 + 4] = -0.6f * 255.0f;
                    colorMatrix[5 + 4] = -0.6f * 255.0f;
                    colorMatrix[10 + 4] = -0.6f * 255.0f;
                    break;
                case ObjectStatus.PartiallyGood:
                    colorMatrix[5] = greenMask;
                    colorMatrix[6] = 1.0f;
                    colorMatrix[7] = 0.59f;
                    colorMatrix[8] = 0.0f;
                    colorMatrix[9] = 0.0f;
                    // PartiallyGood uses the same second row as Good but a smaller last entry of
                    // -0.1 × 255 = -25.5.
                    colorMatrix[0 + 4] = -0.1f * 255.0f;
                    colorMatrix[5 + 4] = -0.1f * 255.0f;
                    colorMatrix[10 + 4] = -0.1f * 255.0f;
                    break;
                case ObjectStatus.TestLocation:
                    colorMatrix[10] = 0.11f;
                    colorMatrix[11] = 0.11f;
                    colorMatrix[12] = 1.0f;
                    break;
                case ObjectStatus.PrimarySuspect:
                    colorMatrix[0] = 0.71f;
                    colorMatrix[5] = greenMask;
                    colorMatrix[6] = 1.0f;
                    colorMatrix[7] = 0.59f;
                    colorMatrix[10] = 0.11f;
                    colorMatrix[11] = 0.11f;
                    colorMatrix[12] = 0.11f;
                    break;
                case ObjectStatus.Stimuli:
                    colorMatrix[5] = 0.59f;
                    colorMatrix[6] = 0.8f;
                    colorMatrix[7] = 0.59f;
                    colorMatrix[10] = 0.11f;
                    colorMatrix[11] = 0.11f;
                    colorMatrix[12] = 1.0f;
                    break;
                case ObjectStatus.SecondarySuspect:
                    colorMatrix[5] = 0.59f;
                    colorMatrix[6] = 0.8f;
                    colorMatrix[7] = 0.59f;
                    colorMatrix[10] = 0.11f;
                    colorMatrix[11] = 0.11f;
                    colorMatrix[12] = 0.32f;
                    colorMatrix[0 + 4] = -0.1f * 255.0f;
                    colorMatrix[5 + 4] = -0.1f * 255.0f;
                    colorMatrix[10 + 4] = -0.1f * 255.0f;
                    break;
                case ObjectStatus.Isolated:
                    // Isolated changes only index 0, raising it from 0.3 to 1.0.
                    colorMatrix[0] = 1.0f;
                    break;
                case ObjectStatus.IsolatedWithin:
                    colorMatrix[0] = 1.0f;
                    colorMatrix[5] = 0.8f;
                    colorMatrix[6] = 0.59f;
                    colorMatrix[7] = 0.59f;
                    colorMatrix[10] = 0.32f;
                    colorMatrix[11] = 0.11f;
                    colorMatrix[12] = 0.11f;
                    break;
                default:
                    break;
            }
            return colorMatrix;
        }

        public override uint FilterRGB(uint RGB)
        {
            // The masks read the value as 0xAARRGGBB, with red in bits 16–23, green in bits 8–15
            // and blue in bits 0–7. The weighted sum is truncated to a whole number. For example,
            // pure red 0x00FF0000 gives 255 × 0.3 = 76.5, which truncates to 76.
            uint intensity = (uint)(((RGB & 0x00FF0000) >> 16) * 0.3 + ((RGB & 0x0000FF00) >> 8) * 0.59 + ((RGB & 0x000000FF)) * 0.11);

            uint renderRGB = 0;

            switch (Status)
            {
                case ObjectStatus.Unknown:
                    // Every case keeps the input's alpha byte and packs the new channels with
                    // shifts; | binds more loosely than <<, so each shifted value lands in its own
                    // byte.
                    renderRGB = (RGB & 0xff000000) | intensity << 16 | intensity << 8 | intensity;
                    break;
                case ObjectStatus.NotInScope:
                    // 178 + intensity × 77 / 255 maps intensity 0–255 onto 178–255. Black becomes
                    // 178, and an intensity of 128 becomes 216.65, which truncates to 216.
                    renderRGB = (RGB & 0xff000000) | ((uint)(178 + (intensity * 77.0 / 255.0))) << 16 | ((uint)(178 + (intensity * 77.0 / 255.0))) << 8 | ((uint)(178 + (intensity * 77.0 / 255.0)));
                    break;
                case ObjectStatus.Good:
                    // Green is lifted into the range 235–255 while red and blue stay at the
                    // intensity.
                    renderRGB = (RGB & 0xff000000) | (intensity << 16) | ((uint)(235 + (intensity * 20.0 / 255.0))) << 8 | (intensity);
                    break;
                case ObjectStatus.PartiallyGood:
                    // Red and blue span 100–255, and green is fixed at 255.
                    renderRGB = (RGB & 0xff000000) | ((uint)(100 + (intensity * 155.0 / 255.0))) << 16 | 0x0000ff00 | ((uint)(100 + (intensity * 155.0 / 255.0)));
                    break;
                case ObjectStatus.PrimarySuspect:
                    renderRGB = (RGB & 0xff000000) | ((uint)(220 + (intensity * 35.0 / 255.0))) << 16 | ((uint)(220 + (intensity * 35.0 / 255.0))) << 8 | (intensity);
                    break;
                case ObjectStatus.TestLocation:
                    renderRGB = (RGB & 0xff000000) | (intensity << 16) | (intensity <<8) | 0x000000ff;
                    break;
                case ObjectStatus.Stimuli:
                    renderRGB = (RGB & 0xff000000) | (intensity << 16) | (((uint)(200 + (intensity * 55.0 / 255.0))) << 8) | 0x000000ff;
                    break;
                case ObjectStatus.SecondarySuspect:
                    renderRGB = (RGB & 0xff000000) | (intensity << 16) | ((uint)(128 + (intensity * 127.0 / 255.0))) << 8 | ((uint)(128 + (intensity * 127.0 / 255.0)));
                    break;
                case ObjectStatus.Isolated:
                    renderRGB = (RGB & 0xff000000) | 0x00ff0000 | (intensity << 8) | (intensity);
                    break;
                case ObjectStatus.IsolatedWithin:
                    renderRGB = (RGB & 0xff000000) | 0x00ff0000 | ((uint)(100 + (intensity * 155.0 / 255.0))) << 8 | ((uint)(100 + (intensity * 155.0 / 255.0)));
                    break;
                default:
                    // Default and any unlisted status pass the colour through untouched.
                    renderRGB = RGB;
                    break;
            }
            return renderRGB;
        }
    }
}
