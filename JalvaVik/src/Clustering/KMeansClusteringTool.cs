/*
 * Groups an image's pixels into a fixed number of clusters by k-means on one scalar per pixel,
 * then repaints every pixel with a color that stands for its cluster. RunClusterAnalysis flattens
 * the grid into DataPoint objects and seeds the centroids from random pixels. It then alternates
 * assignment and centroid update for exactly 15 rounds, with no convergence test. The caller
 * supplies both the scalar (a_value_metric, from a Color to a double) and the distance between two
 * scalars (a_distance_metric). Membership lives in each DataPoint's Index, and the centroid list
 * is updated in place, so both are state shared between the steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Drawing;

namespace JalvaVik.Clustering
{
    public class DataPoint
    {
        public int X { get; set; }
        public int Y { get; set; }
        public Color Color { get; set; }

        /// <summary>
        /// Cluster number set by AssignClusterMembership; it indexes the centroid list and the
        /// per-cluster arrays in the other methods.
        /// </summary>
        public int Index { get; set; }

        public DataPoint(int a_x, int a_y, Color a_color)
        { X = a_x; Y = a_y; Color = a_color; }
    }

    public class KMeansClusteringTool
    {
        /// <summary>
        /// Shared by every call, so successive analyses draw different starting pixels.
        /// </summary>
        protected static Random RANDOM = new Random();

        public static Color[,] RunClusterAnalysis(int a_cluster_count, Color[,] a_color_data, Func<double, double, double> a_distance_metric, Func<Color, double> a_value_metric)
        {
            List<DataPoint> DataSet = InitializeDataSet(a_color_data);
            List<double> Centroids = InitializeCentroids(DataSet, a_cluster_count, a_value_metric);

            // Assignment must run before each update, because UpdateCentroids reads the Index
            // values it sets.
            for (int x = 0; x < 15; x++)
            {
                AssignClusterMembership(DataSet, Centroids, a_distance_metric, a_value_metric);

                UpdateCentroids(DataSet, Centroids, a_value_metric);
            }

            return ColorImage(a_color_data, a_value_metric, a_distance_metric, DataSet, Centroids);
        }

        protected static Color[,] ColorImage(Color[,] a_color_data, Func<Color, double> a_value_metric, Func<double, double, double> a_distance_metric, List<DataPoint> a_data_set, List<double> a_centroids)
        {
            Color[] CentroidColors = new Color[a_centroids.Count];
            Color[,] ColorData = new Color[a_color_data.GetUpperBound(0) + 1, a_color_data.GetUpperBound(1) + 1];

            //Start every centroid color as white
            for (int x = 0; x < CentroidColors.Length; x++) { CentroidColors[x] = Color.FromArgb(255, 255, 255, 255); }

            // Each cluster's representative starts as opaque white and is replaced by any member
            // whose value is strictly closer to the centroid; a cluster with no member nearer than
            // white stays white.
            for (int x = 0; x < a_data_set.Count; x++)
            {
                for (int y = 0; y < a_centroids.Count; y++)
                {
                    if (a_data_set[x].Index == y)
                    {
                        if (a_distance_metric(a_value_metric(a_data_set[x].Color), a_centroids[y]) < a_distance_metric(a_value_metric(CentroidColors[y]), a_centroids[y]))
                        {
                            CentroidColors[y] = a_data_set[x].Color;
                        }
                    }
                }
            }

            for (int x = 0; x < a_data_set.Count; x++)
            {
                // Alpha is forced to 255, and each pixel is written back at its stored X and Y, so
                // the output has the input's dimensions.
                ColorData[a_data_set[x].X, a_data_set[x].Y] = Color.FromArgb(255, CentroidColors[a_data_set[x].Index]);
            }

            return ColorData;
        }

        protected static void UpdateCentroids(List<DataPoint> a_data_set, List<double> a_centroids, Func<Color, double> a_value_metric)
        {
            double[] NewClusterMeans = new double[a_centroids.Count];
            int[] GroupPopulation = new int[a_centroids.Count];

            //Sum of member's color values per group
            for (int x = 0; x < a_data_set.Count; x++)
            {
                // Members valued 10 and 20 in cluster 0 give a total of 30 and a population of 2,
                // so the new centroid is 15.
                NewClusterMeans[a_data_set[x].Index] += a_value_metric(a_data_set[x].Color);
                GroupPopulation[a_data_set[x].Index]++;
            }

            //Normalize group's member count 
            for (int x = 0; x < a_centroids.Count; x++)
            {
                if (GroupPopulation[x] > 0)
                {
                    NewClusterMeans[x] = NewClusterMeans[x] / GroupPopulation[x];
                }
                else
                {
                    // An empty cluster keeps its previous centroid instead of dividing by zero.
                    NewClusterMeans[x] = a_centroids[x];
                }
            }

            // The list is refilled in place, so the caller's reference sees the new means.
            a_centroids.Clear();

            foreach(double d in NewClusterMeans)
            a_centroids.Add(d);
        }

        protected static void AssignClusterMembership(List<DataPoint> a_data_set, List<double> a_centroids, Func<double, double, double> a_distance_metric, Func<Color, double> a_value_metric)
        {
            for (int x = 0; x < a_data_set.Count; x++)
            {
                int Index = 0;

                for (int y = 1; y < a_centroids.Count; y++)
                {
                    // Using <= lets later centroids win ties: with value 100, centroids 90 and 110
                    // and absolute difference as the distance, both distances are 10 and the point
                    // goes to cluster 1.
                    if (a_distance_metric(a_value_metric(a_data_set[x].Color), a_centroids[y]) <= a_distance_metric(a_value_metric(a_data_set[x].Color), a_centroids[Index]))
                    {
                        Index = y;
                    }
                }

                a_data_set[x].Index = Index;
            }
        }

        protected static List<double> InitializeCentroids(List<DataPoint> a_data_set, int a_cluster_count, Func<Color, double> a_value_metric)
        {
            List<double> Centroids = new List<double>();

            for (int x = 0; x < a_cluster_count; x++)
            {
                // Seeds may repeat when the same pixel or equal values are drawn; on an empty data
                // set Next returns 0 and the indexer throws.
                Centroids.Add(a_value_metric(a_data_set[RANDOM.Next(a_data_set.Count)].Color));
            }

            return Centroids;
        }

        protected static List<DataPoint> InitializeDataSet(Color[,] a_color_data)
        {
            List<DataPoint> DataSet = new List<DataPoint>();

            for (int x = 0; x <= a_color_data.GetUpperBound(0); x++)
            {
                for (int y = 0; y <= a_color_data.GetUpperBound(1); y++)
                {
                    DataSet.Add(new DataPoint(x, y, a_color_data[x, y]));
                }
            }

            return DataSet;
        }
    }
}
