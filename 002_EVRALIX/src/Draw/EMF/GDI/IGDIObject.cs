using System;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// An object of the EMF object table (pen, brush, font, record): it applies itself to the
    /// image when selected or played, and is disposed with the image.
    /// </summary>
    public interface IGDIObject : IDisposable
    {
        void Render(EMFImage emf);
    }
}
