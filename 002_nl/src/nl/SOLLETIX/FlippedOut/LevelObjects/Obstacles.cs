/*
 * Holds a static table of obstacle layouts. Each layout is a two-dimensional int grid indexed as
 * [row, column], whose values are Consts.NULL, Consts.EMPTY or plain integers. readonly fixes only
 * the array references: the elements can still be written, and any write is seen by every reader.
 */
namespace nl.SOLLETIX.FlippedOut.LevelObjects {
    using nl.SOLLETIX.FlippedOut.General;

    public static class Obstacles {
        /// <summary>
        /// 2 rows by 2 columns, so GetLength(0) and GetLength(1) are both 2.
        /// </summary>
        public readonly static int[, ] PLAYER_START = new int[, ] {{1, Consts.NULL}, {0, 0}};

        /// <summary>
        /// 5 rows by 3 columns; the first and last rows are identical.
        /// </summary>
        public readonly static int[, ] FINISH = new int[, ]{
            {Consts.NULL, Consts.NULL, Consts.EMPTY},
            {Consts.NULL, 6, 0},
            {4, 2, 0},
            {6, 6, 0},
            {Consts.NULL, Consts.NULL, Consts.EMPTY},
        };

        public readonly static int[, ] WALL = new int[, ]{
            {Consts.EMPTY},
            {6},
            {6}
        };

        public readonly static int[, ] FLIP = new int[, ]{
            {Consts.NULL, 6},
            {Consts.EMPTY, 6},
            {0, 6},
            {Consts.EMPTY, Consts.EMPTY}
        };

        /// <summary>
        /// FALL and FALL_WITH_UTURN are both 6 rows by 2 columns. They differ only in where the {0,
        /// 0} row sits: index 4 here and index 5 in the next layout.
        /// </summary>
        public readonly static int[, ] FALL = new int[, ]{
            {Consts.EMPTY, Consts.NULL},
            {Consts.EMPTY, Consts.NULL},
            {Consts.EMPTY, Consts.NULL},
            {Consts.EMPTY, Consts.NULL},
            {0, 0},
            {Consts.EMPTY, Consts.NULL}
        };

        public readonly static int[, ] FALL_WITH_UTURN = new int[, ] {
            {Consts.EMPTY, Consts.NULL},
            {Consts.EMPTY, Consts.NULL},
            {Consts.EMPTY, Consts.NULL},
            {Consts.EMPTY, Consts.NULL},
            {Consts.EMPTY, Consts.NULL},
            {0, 0}
        };

        /// <summary>
        /// HAZARD_JUMP and PIT_JUMP are both 3 rows by 4 columns and share their first two rows;
        /// only the bottom row differs.
        /// </summary>
        public readonly static int[, ] HAZARD_JUMP = new int[, ]{
            {Consts.EMPTY, Consts.EMPTY, Consts.EMPTY, Consts.EMPTY},
            {Consts.EMPTY, Consts.NULL, Consts.NULL, Consts.EMPTY},
            {6, 3, 3, 6},
        };

        public readonly static int[, ] HAZARD_WALL = new int[, ]{
            {Consts.NULL, Consts.EMPTY, Consts.NULL},
            {Consts.EMPTY, Consts.EMPTY, Consts.EMPTY},
            {Consts.NULL, 3, Consts.EMPTY},
            {3, 3, 6},
            {Consts.NULL, 3, Consts.EMPTY},
        };

        public readonly static int[, ] PIT_JUMP = new int[, ]{
            {Consts.EMPTY, Consts.EMPTY, Consts.EMPTY, Consts.EMPTY},
            {Consts.EMPTY, Consts.NULL, Consts.NULL, Consts.EMPTY},
            {0, Consts.NULL, Consts.NULL, 0},
        };

        public readonly static int[, ] DEAD_END_WITH_COLLECTABLE = new int[, ] {
            {Consts.EMPTY, 5},
            {0, 0},
        };

        public readonly static int[, ] FLIP_WALL = new int[, ]{
            {Consts.EMPTY, Consts.EMPTY, Consts.EMPTY},
            {0, 0, 0},
            {Consts.NULL, 0, Consts.NULL},
            {Consts.NULL, 0, Consts.NULL},
            {0, 0, 0},
            {Consts.EMPTY, Consts.EMPTY, Consts.EMPTY},
        };

        /// <summary>
        /// DOUBLE_FLIP and UTURN_FLIP are both 6 rows by 2 columns and differ only in their first
        /// two rows.
        /// </summary>
        public readonly static int[, ] DOUBLE_FLIP = new int[, ]{
            {Consts.NULL, Consts.EMPTY},
            {Consts.NULL, 0},
            {Consts.NULL, 0},
            {Consts.EMPTY, 0},
            {0, 0},
            {Consts.EMPTY, Consts.EMPTY}
        };

        public readonly static int[, ] UTURN_FLIP = new int[, ]{
            {Consts.EMPTY, Consts.EMPTY},
            {0, 0},
            {Consts.NULL, 0},
            {Consts.EMPTY, 0},
            {0, 0},
            {Consts.EMPTY, Consts.EMPTY}
        };

        public readonly static int[, ] CHECKPOINT = new int[, ] {
            {11},
            {0}
        };

        /// <summary>
        /// The middle row of MP_HORIZONTAL reappears as the column of MP_VERTICAL below one EMPTY
        /// cell. Likewise, ENEMY_VERTICAL is ENEMY_HORIZONTAL turned on its side.
        /// </summary>
        public readonly static int[, ] MP_HORIZONTAL = new int[, ] {
            {Consts.EMPTY, Consts.EMPTY, Consts.EMPTY, Consts.EMPTY, Consts.EMPTY},
            {8, -99999, -99999, -99999, 6},
            {Consts.EMPTY, Consts.EMPTY, Consts.EMPTY, Consts.EMPTY, Consts.EMPTY},
        };

        public readonly static int[, ] MP_VERTICAL = new int[, ] {
            {Consts.EMPTY},
            {8},
            {-99999},
            {-99999},
            {-99999},
            {6},
        };

        /// <summary>
        /// 3 rows by 3 columns, with a single non-EMPTY entry in the bottom-right corner at [2, 2].
        /// </summary>
        public readonly static int[, ] ENEMY_CHASER = new int[,]{
            {Consts.EMPTY, Consts.EMPTY, Consts.EMPTY},
            {Consts.EMPTY, Consts.EMPTY, Consts.EMPTY},
            {Consts.EMPTY, Consts.EMPTY, 10},
        };

        public readonly static int[, ] ENEMY_HORIZONTAL = new int[, ] {
            {8, -99999, -99999, 3},
        };

        public readonly static int[, ] ENEMY_VERTICAL = new int[, ] {
            {8},
            {-99999},
            {-99999},
            {3}
        };
    }
}
