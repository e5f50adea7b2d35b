// Stand-in for the Tesseract OCR engine, which no served package gives: the members that the WPF
// client's FloatingWindow.StringOcr calls. With no engine behind it, it finds no text.
using System;
using System.Drawing;

namespace Tesseract
{
    public class Pix : IDisposable
    {
        public Bitmap Image;

        public void Dispose()
        {
        }
    }

    public static class PixConverter
    {
        public static Pix ToPix(Bitmap image)
        {
            return new Pix { Image = image };
        }
    }

    public class Page : IDisposable
    {
        public string GetText()
        {
            return "";
        }

        public void Dispose()
        {
        }
    }

    public class TesseractEngine : IDisposable
    {
        public TesseractEngine(string dataPath, string language)
        {
        }

        public bool SetVariable(string name, string value)
        {
            return true;
        }

        public Page Process(Pix image)
        {
            return new Page();
        }

        public void Dispose()
        {
        }
    }
}
