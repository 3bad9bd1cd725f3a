/*
 * Lists every migration under a string key. The SortedDictionary enumerates in key order, and the
 * equal-length digit keys put each table's creation ahead of the ALTER TABLE steps that change it.
 * Each read of the property builds a new dictionary with new migration instances.
 */
using System.Collections.Generic;

public static class MigrationList {
    public static SortedDictionary<string, IMigration> MigrationsDict {
        get {
            return new SortedDictionary<string, IMigration> {
                {"20171124", new AddPlayerDataTable()},
                {"20171200", new AddQuestionPackTable()},
                {"20171207", new AddQuestionTable()},
                {"20180105", new AddDirtyFlagToPlayerData()},
                {"20180522", new AddStartingQuestionsToTable()},
                {"20180803", new AddPackReferenceToQuestionTable()},
                {"20180910", new AddLocaleToQuestionTable()},
                {"20190506", new AddAccurateDifficultyToQuestionTable()}
            };
        }
    }
}
