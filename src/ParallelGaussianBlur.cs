/*
 * Blurs a Texture2D in place by approximating a Gaussian with three successive box blurs per
 * channel. GaussianBlur splits the top mip's pixels into four int arrays, blurs the channels
 * concurrently, and writes the rounded results back before Apply. Each box blur is a horizontal
 * running-sum pass over rows then a vertical pass over columns, both parallel. Sizes and channel
 * arrays live in static fields, so two calls must not overlap.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using Unity.Collections;

public static class ParallelGaussianBlur
{
    private static int _Width;
    private static int _Height;
    private static int _PixelCount;
    private static double TimeUsedMilliseconds;
    private static int[] m_red;
    private static int[] m_green;
    private static int[] m_blue;
    private static int[] m_alpha;
    /// <summary>
    /// One worker fewer than the processor count, but at least one: 8 cores give 7, 1 core gives 1.
    /// </summary>
    private static readonly ParallelOptions _pOptions = new ParallelOptions { MaxDegreeOfParallelism = Math.Max(1, Environment.ProcessorCount - 1) };
    private static NativeArray<Color32> _RawTextureData;

    public static void GaussianBlur(ref Texture2D tex2D, int Radial = 1)
    {
        _Width = tex2D.width;
        _Height = tex2D.height;
        _PixelCount = _Height * _Width;
        m_red = new int[_PixelCount];
        m_blue = new int[_PixelCount];
        m_green = new int[_PixelCount];
        m_alpha = new int[_PixelCount];
        // A view of the texture's own mip 0 data read as Color32, so the writes below change the
        // texture directly.
        _RawTextureData = tex2D.GetPixelData<Color32>(0);

        Parallel.For(0, _PixelCount, _pOptions, (i) =>
        {
            var pixel = _RawTextureData[i];
            m_red[i] = pixel.r;
            m_green[i] = pixel.g;
            m_blue[i] = pixel.b;
            m_alpha[i] = pixel.a;
        });

        var newRed = new int[_PixelCount];
        var newGreen = new int[_PixelCount];
        var newBlue = new int[_PixelCount];
        var newAlpha = new int[_PixelCount];

        Parallel.Invoke(() =>
        {
            gaussBlur_4(m_red, newRed, Radial);
        }, () =>
        {
            gaussBlur_4(m_green, newGreen, Radial);
        }, () =>
        {
            gaussBlur_4(m_blue, newBlue, Radial);
        }, () =>
        {
            gaussBlur_4(m_alpha, newAlpha, Radial);
        });

        Parallel.For(0, _PixelCount, _pOptions, (i) =>
        {
            // Every output is a rounded average of 0–255 inputs, so the byte casts do not wrap.
            _RawTextureData[i] = new Color32(
                    (byte)newRed[i],
                    (byte)newGreen[i],
                    (byte)newBlue[i],
                    (byte)newAlpha[i]);
        });
        tex2D.Apply();
    }

    /// <summary>
    /// Widths of n boxes whose repeated use approximates a Gaussian of the given sigma: m boxes of
    /// odd width wl, the rest wl+2. For sigma 1, n 3: wIdeal is about 2.24, wl becomes 1 and wu 3,
    /// and the integer expression -12 / -8 truncates to 1, giving sizes 1, 3, 3.
    /// </summary>
    private static int[] boxesForGauss(int sigma, int n)
    {
        float wIdeal = Mathf.Sqrt((12 * sigma * sigma / (float)n) + 1);
        int wl = (int)Mathf.Floor(wIdeal);
        if (wl % 2 == 0) wl--;
        int wu = wl + 2;

        float mIdeal = (12 * sigma * sigma - n * wl * wl - 4 * n * wl - 3 * n) / (-4 * wl - 4);
        int m = (int)Mathf.Round(mIdeal);

        var sizes = new int[n];
        for (int i = 0; i < n; i++)
        {
            sizes[i] = i < m ? wl : wu;
        }

        return sizes;
    }

    /// <summary>
    /// Ping-pongs between the two arrays so the third pass leaves the result in destChannel, with
    /// colorChannel left as scratch. Widths become radii by (w-1)/2, so 1, 3, 3 give 0, 1, 1.
    /// </summary>
    private static void gaussBlur_4(int[] colorChannel, int[] destChannel, int r)
    {
        var width = _Width;
        var height = _Height;
        var bxs = boxesForGauss(r, 3);
        boxBlur_4(colorChannel, destChannel, width, height, (bxs[0] - 1) / 2);
        boxBlur_4(destChannel, colorChannel, width, height, (bxs[1] - 1) / 2);
        boxBlur_4(colorChannel, destChannel, width, height, (bxs[2] - 1) / 2);
    }

    private static void boxBlur_4(int[] colorChannel, int[] destChannel, int w, int h, int r)
    {
        Array.Copy(colorChannel, destChannel, colorChannel.Length);
        boxBlurH_4(destChannel, colorChannel, w, h, r);
        boxBlurT_4(colorChannel, destChannel, w, h, r);
    }

    /// <summary>
    /// Slides a window of 2r+1 samples along each row, adding the sample entering and removing the
    /// one leaving; positions past either end count as the row's first or last value. With r 1, row
    /// 0 3 6 9 becomes 1 3 6 8. Reads stay in the row only while w is at least 2r+1.
    /// </summary>
    private static void boxBlurH_4(int[] colorChannel, int[] dest, int w, int h, int radial)
    {
        var iar = 1 / (double)(radial + radial + 1);

        Parallel.For(0, h, _pOptions, (i) =>
        {
            var ti = i * w;
            var li = ti;
            var ri = ti + radial;
            var fv = colorChannel[ti];
            float val = (radial + 1) * fv;
            int lv = colorChannel[ti + w - 1];
            for (int j = 0; j < radial; j++)
                val += colorChannel[ti + j];
            for (int j = 0; j <= radial; j++)
            {
                val += colorChannel[ri++] - fv;
                dest[ti++] = (int)Math.Round(val * iar);
            }
            for (int j = radial + 1; j < w - radial; j++)
            {
                val += colorChannel[ri++] - colorChannel[li++];
                dest[ti++] = (int)Math.Round(val * iar);
            }
            for (int j = w - radial; j < w; j++)
            {
                val += lv - colorChannel[li++];
                dest[ti++] = (int)Math.Round(val * iar);
            }
        });
    }

    /// <summary>
    /// Same running sum down each column with stride w, clamping to the top and bottom pixels.
    /// </summary>
    private static void boxBlurT_4(int[] colorChannel, int[] dest, int w, int h, int r)
    {
        var iar = 1 / (double)(r + r + 1);

        Parallel.For(0, w, _pOptions, (i) =>
        {
            var ti = i;
            var li = ti;
            var ri = ti + r * w;
            var fv = colorChannel[ti];
            float val = (r + 1) * fv;
            int lv = colorChannel[ti + w * (h - 1)];
            for (int j = 0; j < r; j++)
                val += colorChannel[ti + j * w];
            for (int j = 0; j <= r; j++)
            {
                val += colorChannel[ri] - fv;
                dest[ti] = (int)Math.Round(val * iar);
                ri += w;
                ti += w;
            }
            for (int j = r + 1; j < h - r; j++)
            {
                val += colorChannel[ri] - colorChannel[li];
                dest[ti] = (int)Math.Round(val * iar);
                li += w;
                ri += w;
                ti += w;
            }
            for (int j = h - r; j < h; j++)
            {
                val += lv - colorChannel[li];
                dest[ti] = (int)Math.Round(val * iar);
                li += w;
                ti += w;
            }
        });
    }
}
