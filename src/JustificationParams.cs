/*
 * Turns an analysis bar cardinal point into a Y and Z justification, applied the same at the bar's
 * start and end, and writes it as a fixed binary record. Any value the switch does not match keeps
 * Center for both axes. The constructor never chooses Origin.
 */
using System.IO;
using Tekla.Structures.Analysis;

namespace TeklaApiDLL
{
    internal class JustificationParams
    {
        /// <summary>
        /// Declaration order fixes the integers written. Left and Top are 0, Center is 1, Origin is
        /// 2, and Right and Bottom are 3.
        /// </summary>
        enum YJustification { Left, Center, Origin, Right };
        enum ZJustification { Top, Center, Origin, Bottom };

        YJustification YJustStart = YJustification.Center;
        ZJustification ZJustStart = ZJustification.Center;
        YJustification YJustEnd = YJustification.Center;
        ZJustification ZJustEnd = ZJustification.Center;

        /// <summary>
        /// For example, TopRight sets Y to Right and Z to Top at both ends.
        /// </summary>
        internal JustificationParams(AnalysisBar.CardinalPointEnum position)
        {
            switch (position)
            {
                case AnalysisBar.CardinalPointEnum.TopLeft:
                    ZJustStart = ZJustEnd = ZJustification.Top;
                    YJustStart = YJustEnd = YJustification.Left;
                    break;
                case AnalysisBar.CardinalPointEnum.TopCenter:
                    ZJustStart = ZJustEnd = ZJustification.Top;
                    YJustStart = YJustEnd = YJustification.Center;
                    break;
                case AnalysisBar.CardinalPointEnum.TopRight:
                    ZJustStart = ZJustEnd = ZJustification.Top;
                    YJustStart = YJustEnd = YJustification.Right;
                    break;
                case AnalysisBar.CardinalPointEnum.MiddleLeft:
                    ZJustStart = ZJustEnd = ZJustification.Center;
                    YJustStart = YJustEnd = YJustification.Left;
                    break;
                case AnalysisBar.CardinalPointEnum.MiddleCenter:
                    ZJustStart = ZJustEnd = ZJustification.Center;
                    YJustStart = YJustEnd = YJustification.Center;
                    break;
                case AnalysisBar.CardinalPointEnum.MiddleRight:
                    ZJustStart = ZJustEnd = ZJustification.Center;
                    YJustStart = YJustEnd = YJustification.Right;
                    break;
                case AnalysisBar.CardinalPointEnum.BottomLeft:
                    ZJustStart = ZJustEnd = ZJustification.Bottom;
                    YJustStart = YJustEnd = YJustification.Left;
                    break;
                case AnalysisBar.CardinalPointEnum.BottomCenter:
                    ZJustStart = ZJustEnd = ZJustification.Bottom;
                    YJustStart = YJustEnd = YJustification.Center;
                    break;
                case AnalysisBar.CardinalPointEnum.BottomRight:
                    ZJustStart = ZJustEnd = ZJustification.Bottom;
                    YJustStart = YJustEnd = YJustification.Right;
                    break;
            }
        }

        /// <summary>
        /// The record is an int 0, then four ints (Y start, Z start, Y end, Z end), then four
        /// doubles of 0.0, which is 4 + 16 + 32 = 52 bytes. TopRight writes the ints 0, 3, 0, 3, 0.
        /// </summary>
        internal void WriteData(BinaryWriter bw)
        {
            bw.Write(0);
            bw.Write((int)YJustStart);
            bw.Write((int)ZJustStart);
            bw.Write((int)YJustEnd);
            bw.Write((int)ZJustEnd);
            bw.Write(0.0);
            bw.Write(0.0);
            bw.Write(0.0);
            bw.Write(0.0);
        }
    }
}
