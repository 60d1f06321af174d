/*
 * Selects how a PDF view sizes its page; zero means custom.
 */
namespace EVRALIX.Views
{
	public enum PDFZoomMode
	{
		Custom = 0,
		FitVisible = 1,
		FitWidth = 2,
		FitHeight = 3
	}
}
