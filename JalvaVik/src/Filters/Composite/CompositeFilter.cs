/*
 * Combines two or more images of equal size pixel by pixel, using a caller-supplied function that
 * takes two colors and an optional argument. The two-source methods check that both grids have the
 * same bounds, then fill a new result by calling the filter once per position. They do this either
 * in sequence or with nested Parallel.For loops, and the Async versions still block until every
 * pixel is done. The multi-source overloads fold the list from the left, feeding each partial
 * result back in with the next source. The ImageData overloads write only one chosen color channel
 * of the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaVik.Exceptions;
using System.Drawing;

namespace JalvaVik.Filters.Composite
{
    public class CompositeFilter
    {


        public static Color[,] RunFilter(Color[,] a_source_data_A, Color[,] a_source_data_B, Func<Color, Color, object, Color> a_filter, object a_argument = null)
        {
            // Only the upper bounds are compared; the inputs are only read, and the result is a
            // new array.
            if (a_source_data_A.GetUpperBound(0) == a_source_data_B.GetUpperBound(0) && a_source_data_A.GetUpperBound(1) == a_source_data_B.GetUpperBound(1))
            {
                Color[,] ResultData = new Color[a_source_data_A.GetUpperBound(0)+1, a_source_data_A.GetUpperBound(1)+1];
                for (int x = 0; x <= a_source_data_A.GetUpperBound(0); x++)
                {
                    for (int y = 0; y <= a_source_data_B.GetUpperBound(1); y++)
                    {
                        // a_argument reaches every call unchanged; the filters in CompositeFilters
                        // ignore it.
                        ResultData[x, y] = a_filter(a_source_data_A[x, y], a_source_data_B[x, y], a_argument);
                    }
                }
                return ResultData;
            }
            else
            {
                throw new InvalidDimensionException("Dimensions of source data elements are not compatible.", "a_source_data_A AND a_source_data_B");
            }
        }
        public static Color[,] RunFilterAsync(Color[,] a_source_data_A, Color[,] a_source_data_B, Func<Color, Color, object, Color> a_filter, object a_argument = null)
        {
            if (a_source_data_A.GetUpperBound(0) == a_source_data_B.GetUpperBound(0) && a_source_data_A.GetUpperBound(1) == a_source_data_B.GetUpperBound(1))
            {
                Color[,] ResultData = new Color[a_source_data_A.GetUpperBound(0) + 1, a_source_data_A.GetUpperBound(1) + 1];

                // Each (x, y) cell is written by exactly one iteration, so the parallel writes do
                // not overlap; the filter itself must cope with being called from several threads
                // at once.
                Parallel.For(0, a_source_data_A.GetUpperBound(0) + 1, (x) =>
                {
                    Parallel.For(0, a_source_data_A.GetUpperBound(1) + 1, (y) =>
                    {
                        ResultData[x, y] = a_filter(a_source_data_A[x, y], a_source_data_B[x, y], a_argument);
                    });
                });

                // Parallel.For returns only after all its iterations finish, so the grid is
                // complete here.
                return ResultData;
            }
            else
            {
                throw new InvalidDimensionException("Dimensions of source data elements are not compatible.", "a_source_data_A AND a_source_data_B");
            }
        }

        public static ImageData RunFilterAsync(ImageData a_source_data_A, ImageData a_source_data_B, Func<Color, Color, object, Color> a_filter, ImageData.ColorChannel a_color_channel, object a_argument = null)
        {
            if (a_source_data_A.RawData.GetUpperBound(0) == a_source_data_B.RawData.GetUpperBound(0) && a_source_data_A.RawData.GetUpperBound(1) == a_source_data_B.RawData.GetUpperBound(1))
            {
                // The result is built from A's GetData(), and the loop below overwrites only the
                // selected channel.
                ImageData ResultData = new ImageData(a_source_data_A.GetData());

                Parallel.For(0, a_source_data_A.RawData.GetUpperBound(0) + 1, (x) =>
                {
                    Parallel.For(0, a_source_data_A.RawData.GetUpperBound(1) + 1, (y) =>
                    {
                        // Third indexes 0, 1 and 2 are passed to Color.FromArgb as red, green and
                        // blue; the filter sees both full colors, but only the component matching
                        // a_color_channel is stored, and any other channel value stores nothing.
                        switch(a_color_channel)
                        {
                            case ImageData.ColorChannel.RED:
                                ResultData.RawData[x, y, 0] = a_filter(Color.FromArgb(a_source_data_A.RawData[x, y, 0], a_source_data_A.RawData[x, y, 1], a_source_data_A.RawData[x, y, 2]), Color.FromArgb(a_source_data_B.RawData[x, y, 0], a_source_data_B.RawData[x, y, 1], a_source_data_B.RawData[x, y, 2]), a_argument).R;
                                break;

                            case ImageData.ColorChannel.GREEN:
                                ResultData.RawData[x, y, 1] = a_filter(Color.FromArgb(a_source_data_A.RawData[x, y, 0], a_source_data_A.RawData[x, y, 1], a_source_data_A.RawData[x, y, 2]), Color.FromArgb(a_source_data_B.RawData[x, y, 0], a_source_data_B.RawData[x, y, 1], a_source_data_B.RawData[x, y, 2]), a_argument).G;
                                break;

                            case ImageData.ColorChannel.BLUE:
                                ResultData.RawData[x, y, 2] = a_filter(Color.FromArgb(a_source_data_A.RawData[x, y, 0], a_source_data_A.RawData[x, y, 1], a_source_data_A.RawData[x, y, 2]), Color.FromArgb(a_source_data_B.RawData[x, y, 0], a_source_data_B.RawData[x, y, 1], a_source_data_B.RawData[x, y, 2]), a_argument).B;
                                break;
                        }                        
                    });
                });

                return ResultData;
            }
            else
            {
                throw new InvalidDimensionException("Dimensions of source data elements are not compatible.", "a_source_data_A AND a_source_data_B");
            }
        }

        /// <summary>
        /// Run a filter between multiple sources.
        /// </summary>
        public static Color[,] RunFilter(IEnumerable<Color[,]> a_source_data, Func<Color, Color, object, Color> a_filter, object a_argument = null)
        {
            if(a_source_data.Count() >= 2)
            {
                List<Color[,]> DataList = a_source_data.ToList<Color[,]>();              

                // Left fold: sources s0, s1 and s2 give f(f(s0, s1), s2), so order matters for
                // filters that are not symmetric, such as Subtract.
                for(int x = 1; x < DataList.Count; x++)
                {
                    // Only the list slot is replaced, and RunFilter always returns a new grid, so
                    // the caller's first array is not modified.
                    DataList[0] = RunFilter(DataList[0], DataList[x], a_filter, a_argument);
                }

                Color[,] ResultData = (Color[,])DataList[0].Clone();

                DataList.Clear();

                return ResultData;
            }
            else
            {
                throw new InvalidOperationException("Cannot preform operation on less than two data sources.");
            }
        }

        public static Color[,] RunFilterAsync(IEnumerable<Color[,]> a_source_data, Func<Color, Color, object, Color> a_filter, object a_argument = null)
        {
            if (a_source_data.Count() >= 2)
            {
                List<Color[,]> DataList = a_source_data.ToList<Color[,]>();

                for (int x = 1; x < DataList.Count; x++)
                {
                    // The same left fold as RunFilter: each pairwise step is parallel, but the
                    // steps run one after another, because each needs the previous result.
                    DataList[0] = RunFilterAsync(DataList[0], DataList[x], a_filter, a_argument);
                }

                Color[,] ResultData = (Color[,])DataList[0].Clone();

                DataList.Clear();

                return ResultData;
            }
            else
            {
                throw new InvalidOperationException("Cannot preform operation on less than two data sources.");
            }
        }

        public static ImageData RunFilterAsync(IEnumerable<ImageData> a_source_data, Func<Color, Color, object, Color> a_filter,  ImageData.ColorChannel a_color_channel, object a_argument = null)
        {
            if (a_source_data.Count() >= 2)
            {
                List<ImageData> DataList = a_source_data.ToList<ImageData>();

                for (int x = 1; x < DataList.Count; x++)
                {
                    // Each step overwrites only a_color_channel of the running result.
                    DataList[0] = RunFilterAsync(DataList[0], DataList[x], a_filter, a_color_channel, a_argument);
                }

                // The returned ImageData is built from the fold result's GetData() rather than
                // being the list element itself.
                ImageData ResultData = new ImageData(DataList[0].GetData());

                DataList.Clear();

                return ResultData;
            }
            else
            {
                throw new InvalidOperationException("Cannot preform operation on less than two data sources.");
            }
        }
    }
}
