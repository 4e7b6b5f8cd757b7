/*
 * Builds levels from a Tekla grid's space-separated Z coordinates and labels. Without a grid, it
 * makes a single level named "+0" at elevation 0. Each level gets a random non-negative id, stored
 * both as Id and as its text in UniqueId. WriteData writes the level count and then each level in
 * order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Tekla.Structures.Model;


namespace TeklaApiDLL
{
    internal class LevelsData
    {
        public Level[] Levels { get; private set; } = new Level[1];

        internal LevelsData(Grid grid)
        {
            Random rnd = new Random();
            if (grid == null)
            {
                int id = rnd.Next(Int32.MaxValue);
                Levels[0] = new Level
                {
                    Elevation = 0,
                    Name = "+0",
                    UniqueId = id.ToString(),
                    Id = id
                };
            }
            else
            {
                // Labels are indexed by position after expansion, so LabelZ needs at least as many
                // entries as there are expanded coordinates, or this throws.
                string[] sCoordinates = ConvertCoordsToBasicForm(grid.CoordinateZ.Split(' '));
                string[] sLabels = grid.LabelZ.Split(' ');
                Levels = new Level[sCoordinates.Length];
                for (int i = 0; i < sCoordinates.Length; i++)
                {
                    int id = rnd.Next(Int32.MaxValue);
                    // Commas become dots, so "2,5" parses as 2.5 in any culture.
                    Levels[i] = new Level
                    {
                        Elevation =
                            Double.Parse(sCoordinates[i].Replace(',', '.'), CultureInfo.InvariantCulture),
                        Name = sLabels[i],
                        UniqueId = id.ToString(),
                        Id = id
                    };
                }
            }
        }

        internal void WriteData(BinaryWriter bw)
        {
            bw.Write(Levels.Count());
            foreach (Level actualLevel in Levels)
            {
                actualLevel.WriteData(bw);
            }
        }

        /// <summary>
        /// Expands a token such as "3*1000" into the multiples 1000, 2000, 3000 and keeps other
        /// tokens as they are. A count of 0 or less adds nothing.
        /// </summary>
        private string[] ConvertCoordsToBasicForm(string[] coords)
        {
            List<string> converted = new List<string>();
            foreach (string coord in coords)
            {
                if (coord.Contains("*"))
                {
                    string[] segments = coord.Split('*');
                    for (int i = 1; i <= Int32.Parse(segments[0]); i++)
                    {
                        double value = Double.Parse(segments[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                        converted.Add((i * value).ToString(CultureInfo.InvariantCulture));
                    }
                }
                else converted.Add(coord);
            }
            return converted.ToArray();
        }
    }
}
