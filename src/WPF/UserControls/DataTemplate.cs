/*
 * Builds fixed plate layouts as 8 by 12 grids of cell templates, with one factory method per
 * layout, each returning a freshly allocated object. Both layouts put six Calibrator cells at the
 * start of rows 3 and 4. They fill the rest with NegativeControl, TAntigen, PositiveControl
 * triplets that share one number. The default layout numbers 28 triplets down four column groups;
 * the half layout keeps only the first two groups, numbers 1 to 12, and marks the other six cells
 * of each row as None. Nothing checks the grid against the two count properties, so they must be
 * edited together.
 */
using Igra.ViewModels;

namespace Igra.WPF.UserControls
{
    /// <summary>
    /// Plain data holder with public setters; a caller can change an instance from either factory
    /// without affecting later results, because each call allocates new arrays.
    /// </summary>
    public class DataTemplate
    {        
        /// <summary>
        /// Number of outer arrays in TabletCellTemplates; both factories set 8 and allocate exactly
        /// 8 rows.
        /// </summary>
        public int TabletRowsCount { get; set; }
        /// <summary>
        /// Expected length of each row array; both factories set 12, and every row they build holds
        /// exactly 12 entries, six plus six.
        /// </summary>
        public int TabletColumnsCount { get; set; }
        /// <summary>
        /// Jagged array indexed [row][column], with rows 0 to 7 and columns 0 to 11 in both shown
        /// layouts.
        /// </summary>
        public TabletCellTemplate[][] TabletCellTemplates { get; set; }

        /// <summary>
        /// Full layout: columns 0–2, 3–5, 6–8 and 9–11 form four triplet groups numbered down the
        /// rows. Group one gets 1, 2, 3, skips rows 3 and 4, then gets 4, 5, 6; group two runs 7 to
        /// 12 the same way. Groups three and four have no calibrators in their way and run 13 to 20
        /// and 21 to 28, so row 5 reads 4, 10, 18, 26.
        /// </summary>
        public static DataTemplate CreateDefaultTemplate()
        {
            // Only the outer array is allocated here; each row is assigned below, and a row left
            // unassigned would stay null.
            var res = new DataTemplate
            {
                TabletRowsCount = 8,
                TabletColumnsCount = 12,
                TabletCellTemplates = new TabletCellTemplate[8][]
            };


            // Row 0 takes the first number of each group: 1, 7, 13, 21.
            res.TabletCellTemplates[0] = new TabletCellTemplate[]
                {
                    new (TabletCellType.NegativeControl, 1),
                    new (TabletCellType.TAntigen, 1),
                    new (TabletCellType.PositiveControl, 1),

                    new (TabletCellType.NegativeControl, 7),
                    new (TabletCellType.TAntigen, 7),
                    new (TabletCellType.PositiveControl, 7),

                    new (TabletCellType.NegativeControl, 13),
                    new (TabletCellType.TAntigen, 13),
                    new (TabletCellType.PositiveControl, 13),

                    new (TabletCellType.NegativeControl, 21),
                    new (TabletCellType.TAntigen, 21),
                    new (TabletCellType.PositiveControl, 21)
                };

            // Row 1 takes the second number of each group: 2, 8, 14, 22.
            res.TabletCellTemplates[1] = new TabletCellTemplate[]
            {
                    new (TabletCellType.NegativeControl, 2),
                    new (TabletCellType.TAntigen, 2),
                    new (TabletCellType.PositiveControl, 2),

                    new (TabletCellType.NegativeControl, 8),
                    new (TabletCellType.TAntigen, 8),
                    new (TabletCellType.PositiveControl, 8),

                    new (TabletCellType.NegativeControl, 14),
                    new (TabletCellType.TAntigen, 14),
                    new (TabletCellType.PositiveControl, 14),

                    new (TabletCellType.NegativeControl, 22),
                    new (TabletCellType.TAntigen, 22),
                    new (TabletCellType.PositiveControl, 22)
            };

            // Row 2 reads 3, 9, 15, 23; after this row the first two groups pause for the
            // calibrator rows.
            res.TabletCellTemplates[2] = new TabletCellTemplate[]
            {
                    new (TabletCellType.NegativeControl, 3),
                    new (TabletCellType.TAntigen, 3),
                    new (TabletCellType.PositiveControl, 3),

                    new (TabletCellType.NegativeControl, 9),
                    new (TabletCellType.TAntigen, 9),
                    new (TabletCellType.PositiveControl, 9),

                    new (TabletCellType.NegativeControl, 15),
                    new (TabletCellType.TAntigen, 15),
                    new (TabletCellType.PositiveControl, 15),

                    new (TabletCellType.NegativeControl, 23),
                    new (TabletCellType.TAntigen, 23),
                    new (TabletCellType.PositiveControl, 23)
            };

            // Calibrator row: the first six cells step the value down by a factor of four, 200,
            // 50, 12.5, 3.125, then two 0 cells; the right half continues groups three and four
            // with 16 and 24.
            res.TabletCellTemplates[3] = new TabletCellTemplate[]
            {
                    new (TabletCellType.Calibrator, 200),
                    new (TabletCellType.Calibrator, 50),
                    new (TabletCellType.Calibrator, 12.5),
                    new (TabletCellType.Calibrator, 3.125),
                    new (TabletCellType.Calibrator, 0),
                    new (TabletCellType.Calibrator, 0),

                    new (TabletCellType.NegativeControl, 16),
                    new (TabletCellType.TAntigen, 16),
                    new (TabletCellType.PositiveControl, 16),

                    new (TabletCellType.NegativeControl, 24),
                    new (TabletCellType.TAntigen, 24),
                    new (TabletCellType.PositiveControl, 24)
            };

            // Repeats row 3's calibrator values, so each value sits in two vertically adjacent
            // cells; groups three and four continue with 17 and 25.
            res.TabletCellTemplates[4] = new TabletCellTemplate[]
            {
                    new (TabletCellType.Calibrator, 200),
                    new (TabletCellType.Calibrator, 50),
                    new (TabletCellType.Calibrator, 12.5),
                    new (TabletCellType.Calibrator, 3.125),
                    new (TabletCellType.Calibrator, 0),
                    new (TabletCellType.Calibrator, 0),

                    new (TabletCellType.NegativeControl, 17),
                    new (TabletCellType.TAntigen, 17),
                    new (TabletCellType.PositiveControl, 17),

                    new (TabletCellType.NegativeControl, 25),
                    new (TabletCellType.TAntigen, 25),
                    new (TabletCellType.PositiveControl, 25)
            };

            // The first two groups resume after the calibrator rows at 4 and 10, while groups
            // three and four continue with 18 and 26.
            res.TabletCellTemplates[5] = new TabletCellTemplate[]
            {
                    new (TabletCellType.NegativeControl, 4),
                    new (TabletCellType.TAntigen, 4),
                    new (TabletCellType.PositiveControl, 4),

                    new (TabletCellType.NegativeControl, 10),
                    new (TabletCellType.TAntigen, 10),
                    new (TabletCellType.PositiveControl, 10),

                    new (TabletCellType.NegativeControl, 18),
                    new (TabletCellType.TAntigen, 18),
                    new (TabletCellType.PositiveControl, 18),

                    new (TabletCellType.NegativeControl, 26),
                    new (TabletCellType.TAntigen, 26),
                    new (TabletCellType.PositiveControl, 26)
            };

            // Row 6 reads 5, 11, 19, 27.
            res.TabletCellTemplates[6] = new TabletCellTemplate[]
            {
                    new (TabletCellType.NegativeControl, 5),
                    new (TabletCellType.TAntigen, 5),
                    new (TabletCellType.PositiveControl, 5),

                    new (TabletCellType.NegativeControl, 11),
                    new (TabletCellType.TAntigen, 11),
                    new (TabletCellType.PositiveControl, 11),

                    new (TabletCellType.NegativeControl, 19),
                    new (TabletCellType.TAntigen, 19),
                    new (TabletCellType.PositiveControl, 19),

                    new (TabletCellType.NegativeControl, 27),
                    new (TabletCellType.TAntigen, 27),
                    new (TabletCellType.PositiveControl, 27)
            };

            // The last row ends every group with 6, 12, 20 and 28, so 28 is the highest triplet
            // number.
            res.TabletCellTemplates[7] = new TabletCellTemplate[]
            {
                    new (TabletCellType.NegativeControl, 6),
                    new (TabletCellType.TAntigen, 6),
                    new (TabletCellType.PositiveControl, 6),

                    new (TabletCellType.NegativeControl, 12),
                    new (TabletCellType.TAntigen, 12),
                    new (TabletCellType.PositiveControl, 12),

                    new (TabletCellType.NegativeControl, 20),
                    new (TabletCellType.TAntigen, 20),
                    new (TabletCellType.PositiveControl, 20),

                    new (TabletCellType.NegativeControl, 28),
                    new (TabletCellType.TAntigen, 28),
                    new (TabletCellType.PositiveControl, 28)
            };

            // Nothing is cached, so each call builds all 96 cell templates again.
            return res;
        }

        /// <summary>
        /// Half layout with the same size and calibrator block as CreateDefaultTemplate, but with
        /// only the first two triplet groups. Columns 0–5 of every row match the full layout,
        /// numbers 1 to 12 included, while columns 6–11 hold None cells.
        /// </summary>
        public static DataTemplate CreateHalfTemplate()
        {
            // Dimensions stay 8 by 12 even though half the cells are None, so the empty columns
            // stay in the grid and code that reads it still sees 12 cells per row.
            var res = new DataTemplate
            {
                TabletRowsCount = 8,
                TabletColumnsCount = 12,
                TabletCellTemplates = new TabletCellTemplate[8][]
            };


            // None cells are built with the one-argument constructor and carry no number.
            res.TabletCellTemplates[0] = new TabletCellTemplate[]
                {
                    new (TabletCellType.NegativeControl, 1),
                    new (TabletCellType.TAntigen, 1),
                    new (TabletCellType.PositiveControl, 1),

                    new (TabletCellType.NegativeControl, 7),
                    new (TabletCellType.TAntigen, 7),
                    new (TabletCellType.PositiveControl, 7),

                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                };

            res.TabletCellTemplates[1] = new TabletCellTemplate[]
            {
                    new (TabletCellType.NegativeControl, 2),
                    new (TabletCellType.TAntigen, 2),
                    new (TabletCellType.PositiveControl, 2),

                    new (TabletCellType.NegativeControl, 8),
                    new (TabletCellType.TAntigen, 8),
                    new (TabletCellType.PositiveControl, 8),

                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
            };

            res.TabletCellTemplates[2] = new TabletCellTemplate[]
            {
                    new (TabletCellType.NegativeControl, 3),
                    new (TabletCellType.TAntigen, 3),
                    new (TabletCellType.PositiveControl, 3),

                    new (TabletCellType.NegativeControl, 9),
                    new (TabletCellType.TAntigen, 9),
                    new (TabletCellType.PositiveControl, 9),

                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
            };

            // Calibrator values match the full layout's rows 3 and 4 cell for cell: 200, 50, 12.5,
            // 3.125, 0, 0.
            res.TabletCellTemplates[3] = new TabletCellTemplate[]
            {
                    new (TabletCellType.Calibrator, 200),
                    new (TabletCellType.Calibrator, 50),
                    new (TabletCellType.Calibrator, 12.5),
                    new (TabletCellType.Calibrator, 3.125),
                    new (TabletCellType.Calibrator, 0),
                    new (TabletCellType.Calibrator, 0),

                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
            };

            // The second calibrator row repeats row 3, as in the full layout.
            res.TabletCellTemplates[4] = new TabletCellTemplate[]
            {
                    new (TabletCellType.Calibrator, 200),
                    new (TabletCellType.Calibrator, 50),
                    new (TabletCellType.Calibrator, 12.5),
                    new (TabletCellType.Calibrator, 3.125),
                    new (TabletCellType.Calibrator, 0),
                    new (TabletCellType.Calibrator, 0),

                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
            };

            // Numbering resumes at 4 and 10 after the calibrator rows, as in the full layout.
            res.TabletCellTemplates[5] = new TabletCellTemplate[]
            {
                    new (TabletCellType.NegativeControl, 4),
                    new (TabletCellType.TAntigen, 4),
                    new (TabletCellType.PositiveControl, 4),

                    new (TabletCellType.NegativeControl, 10),
                    new (TabletCellType.TAntigen, 10),
                    new (TabletCellType.PositiveControl, 10),

                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
            };

            res.TabletCellTemplates[6] = new TabletCellTemplate[]
            {
                    new (TabletCellType.NegativeControl, 5),
                    new (TabletCellType.TAntigen, 5),
                    new (TabletCellType.PositiveControl, 5),

                    new (TabletCellType.NegativeControl, 11),
                    new (TabletCellType.TAntigen, 11),
                    new (TabletCellType.PositiveControl, 11),

                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
            };

            // Ends with 6 and 12, so this layout holds 12 triplets against the full layout's 28.
            res.TabletCellTemplates[7] = new TabletCellTemplate[]
            {
                    new (TabletCellType.NegativeControl, 6),
                    new (TabletCellType.TAntigen, 6),
                    new (TabletCellType.PositiveControl, 6),

                    new (TabletCellType.NegativeControl, 12),
                    new (TabletCellType.TAntigen, 12),
                    new (TabletCellType.PositiveControl, 12),

                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
                    new (TabletCellType.None),
            };

            // Like CreateDefaultTemplate, each call returns a new object.
            return res;
        }
    }
}
