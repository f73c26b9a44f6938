/*
 * Covers the EvvoLor helpers: string and image encryption each round-trip through their decrypt
 * counterpart, `EnhancedBitmap` writes and reads pixels between `LockImage` and `UnlockImage`, and
 * `RecentFileLibrary` keeps five names per file type and reloads them after `Save`.
 */
using System;
using System.Drawing;
using System.IO;
using EvvoLor;
using Xunit;

public class EvvoLorTests
{
    [Fact]
    public void StringEncryptionRoundTrips()
    {
        string text = "settings,20,11.5,11,True,2.0\r\nA(!\r\n";
        // Decryption must restore the text exactly, including its commas and CR LF line breaks.
        string secret = Cryptography.EncryptString(text);

        Assert.NotEqual(text, secret);
        Assert.Equal(text, Cryptography.DecryptString(secret));
    }

    [Fact]
    public void ImageEncryptionRoundTrips()
    {
        var image = new Bitmap(3, 2);
        image.SetPixel(1, 1, Color.FromArgb(255, 10, 200, 30));
        // A pixel with alpha 90 checks that partial transparency is carried through, not only
        // colour.
        image.SetPixel(2, 0, Color.FromArgb(90, 40, 50, 60));
        Bitmap secret = Cryptography.EncryptImage(image);
        Bitmap back = Cryptography.DecryptImage(secret);

        Assert.NotEqual(image.GetPixel(1, 1), secret.GetPixel(1, 1));
        Assert.Equal(image.GetPixel(1, 1).ToArgb(), back.GetPixel(1, 1).ToArgb());
        // Transparency survives the round trip.
        Assert.Equal(image.GetPixel(2, 0).ToArgb(), back.GetPixel(2, 0).ToArgb());
    }

    [Fact]
    public void EnhancedBitmapSetsAndGetsPixels()
    {
        var bitmap = new EnhancedBitmap(new Bitmap(2, 2));
        // Pixels are set and read only while the image is locked; after `UnlockImage` the blue
        // write shows in `SourceImage`.
        bitmap.LockImage();
        bitmap.SetColor(1, 0, Color.Red);
        bitmap.SetColor(new Point(0, 1), Color.Blue);
        Color[,] data = bitmap.GetData();
        bitmap.UnlockImage();

        Assert.Equal(Color.Red.ToArgb(), data[1, 0].ToArgb());
        Assert.Equal(Color.Blue.ToArgb(), bitmap.SourceImage.GetPixel(0, 1).ToArgb());
    }

    [Fact]
    public void RecentFilesKeepFiveAndSurviveASave()
    {
        // The library joins its folders with backslashes, which Linux keeps in the names, so they
        // land beside the data folder; both lie in one temporary folder.
        string home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(home, "data"));
        string old = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        // Points the library's storage at the temporary folder so that `Save` and the reload never
        // touch real user data; the old value is restored in `finally`.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
        try
        {
            var library = new RecentFileLibrary();
            // The sixth name takes the slot of the first, which is the oldest, instead of moving
            // to the front. Removing file3 then leaves file6, file2, file4, file5.
            for (int i = 1; i <= 6; i++) library.Add("file" + i + ".eet", FileType.GRAPHIC);
            library.Add("page.prn", FileType.SOURCE);
            library.Remove("file3.eet");

            Assert.Equal(new[] { "file6.eet", "file2.eet", "file4.eet", "file5.eet" }, library[FileType.GRAPHIC]);

            library.Save();
            // A fresh instance loads what `Save` wrote, and the source list is kept apart from the
            // graphic list.
            var reloaded = new RecentFileLibrary();
            Assert.Equal(library[FileType.GRAPHIC], reloaded[FileType.GRAPHIC]);
            Assert.Equal(new[] { "page.prn" }, reloaded[FileType.SOURCE]);
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", old);
            Directory.Delete(home, true);
        }
    }
}
