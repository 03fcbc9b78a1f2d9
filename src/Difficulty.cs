// The buttons pass these as ints (DifficultySelect.SelectDifficulty).
public enum Difficulty { NORMAL, HARD, PRO }
