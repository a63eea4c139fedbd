namespace nl.SOLLETIX.FlippedOut.LevelObjects {
    /// <summary>
    /// Layout templates for obstacles. Each is a rectangular int grid with the row as the first
    /// index, so every row has the same length. The values are cell codes, and a template only
    /// makes sense if the codes match the reader's table.
    /// </summary>
    public static class Obstacles {
        public readonly static int[, ] PLAYER_START = new int[, ] {{1, 99999}, {0, 0}};

        public readonly static int[, ] FINISH = new int[, ]{
            {99999, 99999, 99998},
            {99999, 6, 0},
            {4, 2, 0},
            {6, 6, 0},
            {99999, 99999, 99998},
        };

        public readonly static int[, ] WALL = new int[, ]{
            {99998},
            {6},
            {6}
        };

        public readonly static int[, ] FLIP = new int[, ]{
            {99999, 6},
            {99998, 6},
            {0, 6},
            {99998, 99998}
        };

        public readonly static int[, ] FALL = new int[, ]{
            {99998, 99999},
            {99998, 99999},
            {99998, 99999},
            {99998, 99999},
            {0, 0},
            {99998, 99999}
        };

        public readonly static int[, ] FALL_WITH_UTURN = new int[, ] {
            {99998, 99999},
            {99998, 99999},
            {99998, 99999},
            {99998, 99999},
            {99998, 99999},
            {0, 0}
        };

        public readonly static int[, ] HAZARD_JUMP = new int[, ]{
            {99998, 99998, 99998, 99998},
            {99998, 99999, 99999, 99998},
            {6, 3, 3, 6},
        };

        public readonly static int[, ] HAZARD_WALL = new int[, ]{
            {99999, 99998, 99999},
            {99998, 99998, 99998},
            {99999, 3, 99998},
            {3, 3, 6},
            {99999, 3, 99998},
        };

        public readonly static int[, ] PIT_JUMP = new int[, ]{
            {99998, 99998, 99998, 99998},
            {99998, 99999, 99999, 99998},
            {0, 99999, 99999, 0},
        };

        public readonly static int[, ] DEAD_END_WITH_COLLECTABLE = new int[, ] {
            {99998, 5},
            {0, 0},
        };

        public readonly static int[, ] FLIP_WALL = new int[, ]{
            {99998, 99998, 99998},
            {0, 0, 0},
            {99999, 0, 99999},
            {99999, 0, 99999},
            {0, 0, 0},
            {99998, 99998, 99998},
        };

        public readonly static int[, ] DOUBLE_FLIP = new int[, ]{
            {99999, 99998},
            {99999, 0},
            {99999, 0},
            {99998, 0},
            {0, 0},
            {99998, 99998}
        };

        public readonly static int[, ] UTURN_FLIP = new int[, ]{
            {99998, 99998},
            {0, 0},
            {99999, 0},
            {99998, 0},
            {0, 0},
            {99998, 99998}
        };

        public readonly static int[, ] CHECKPOINT = new int[, ] {
            {11},
            {0}
        };

        /// <summary>
        /// In the moving-platform and enemy templates, the negative value fills the cells between
        /// the two end codes. Horizontal versions run along a row and vertical versions down a
        /// column.
        /// </summary>
        public readonly static int[, ] MP_HORIZONTAL = new int[, ] {
            {99998, 99998, 99998, 99998, 99998},
            {8, -99999, -99999, -99999, 6},
            {99998, 99998, 99998, 99998, 99998},
        };

        public readonly static int[, ] MP_VERTICAL = new int[, ] {
            {99998},
            {8},
            {-99999},
            {-99999},
            {-99999},
            {6},
        };

        public readonly static int[, ] ENEMY_CHASER = new int[,]{
            {99998, 99998, 99998},
            {99998, 99998, 99998},
            {99998, 99998, 10},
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
