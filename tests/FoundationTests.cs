/*
 * Exercises the engine's standalone tools, each test on its own: JSON serialisation, the
 * expression evaluator, Clocks timers driven by Engine.Step, GameVersion ordering, Language
 * lookups and the filter data assets. They share the Engine collection, so they never run in
 * parallel with the tests that reset the engine, because Clocks, Language and the resources folder
 * are static.
 */
using System;
using Mimenia.SDK;
using Mimenia.SDK.Tools;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class FoundationTests
    {
        [Fact]
        public void JsonNestedObjectSurvivesARoundTrip()
        {
            var data = new JsonObject
            {
                { "name", "Farm \"A\"\n" }, { "level", 3 }, { "rate", 0.25f }, { "on", true }, { "none", null },
                { "pos", new JsonObject { { "x", -1.5 }, { "z", 2L } } },
                { "jobs", new JsonArray { 1, "two", new JsonObject { { "t", 1700000000000L } } } },
            };
            string text = data.ToJson();
            JsonObject back = JsonObject.FromJson(text);

            Assert.Equal("Farm \"A\"\n", back.Get("name", ""));
            Assert.Equal(3, back.Get("level", 0));
            Assert.Equal(0.25f, back.Get("rate", 0f));
            Assert.True(back.Get("on", false));
            Assert.Null(back["none"]);
            Assert.Equal(-1.5f, back.Get<JsonObject>("pos").Get("x", 0f));
            var jobs = back.Get<JsonArray>("jobs");
            Assert.Equal("two", jobs[1]);
            Assert.Equal(1700000000000L, ((JsonObject)jobs[2]).Get("t", 0L));
            // Serialising the parsed object again must give the same text, so key order and number
            // formatting stay stable across a round trip.
            Assert.Equal(text, back.ToJson());
            Assert.Equal(7, JSONHelper.Get(back, "missing", 7));
            // Truncated input gives null rather than an exception.
            Assert.Null(JsonObject.FromJson("{\"a\":"));
        }

        [Fact]
        public void ExpressionEvaluatesFunctionsWithArguments()
        {
            var taskCount = new Expression("min(9, 2 + L * 0.25)");
            // With L = 10 the sum is 2 + 10 * 0.25 = 4.5, which EvaluateToInt turns into 4. With L
            // = 40 the sum is 12, and min caps it at 9.
            Assert.Equal(4, taskCount.EvaluateToInt(new Expression.Arg("L", 10)));
            Assert.Equal(9, taskCount.EvaluateToInt(new Expression.Arg("L", 40)));
            // Unary minus binds looser than ^, so this is -(2^2) + (10 % 4) * 2 = -4 + 4 = 0.
            Assert.Equal(0, new Expression("-2^2 + 10 % 4 * (1 + 1)").Evaluate());
            // ^ groups to the right: 2^(3^2) = 2^9 = 512, not (2^3)^2 = 64.
            Assert.Equal(512, new Expression("2^3^2").Evaluate());
            // Only S is given, so the unbound L makes evaluation fail with FormatException.
            Assert.Throws<FormatException>(() => taskCount.Evaluate(new Expression.Arg("S", 1)));
        }

        [Fact]
        public void ClocksTimerFiresOnceWhenTheFrameLoopReachesIt()
        {
            int fired = 0;
            var owner = new object();
            // The timer is due two seconds ahead. Half a second in, it has not fired; six more
            // one-second steps pass its time. It fires exactly once, and its subscription is then
            // dropped.
            Clocks.Subscribe(owner, Clocks.time + 2, () => fired++);
            Engine.Step(0.5f);
            Assert.Equal(0, fired);
            Assert.True(Clocks.IsSubscribed(owner));
            for (int i = 0; i < 6; i++)
                Engine.Step(1f);
            Assert.Equal(1, fired);
            Assert.False(Clocks.IsSubscribed(owner));
        }

        [Fact]
        public void GameVersionsCompareByNumberNotText()
        {
            Assert.True(new GameVersion("1.10") > new GameVersion("1.9"));
            Assert.True(new GameVersion("2.0.31") >= new GameVersion(1, 12));
            // Equal versions are not less than each other, whether built from text or from
            // numbers.
            Assert.False(new GameVersion("1.2") < new GameVersion(1, 2));
        }

        [Fact]
        public void LanguageReadsTheShippedLocaleAndShowsUnknownKeys()
        {
            Engine.ResourcesFolder = GameStart.Resources();
            Language.CurrentLanguage = LanguageCode.EN;
            Assert.Equal("Level 7 needed", Language.Get("Level_needed", "7"));
            Assert.Equal("no_such_key", "no_such_key".Localize());
        }

        [Fact]
        public void FilterDataReadsItsCurrentTargetAndEnumWrappersMatchByValue()
        {
            // Two wrappers of one value are one key.
            var keys = new System.Collections.Generic.HashSet<CustomEnum<int>> { new CustomEnum<int>(4) };
            Assert.Contains(new CustomEnum<int>(4), keys);

            // Values whose global settings are not assigned yet are copied, and kept.
            var values = ScriptableObject.CreateInstance<FilterValuesLocalData>();
            values.SetValue("level", 3);
            UnityEngine.Object.Instantiate(values);
            Assert.Equal(3, values.GetValue("level", 0));

            // A quest filter reads the named field of its target, again when either changes.
            var globals = ScriptableObject.CreateInstance<FilterSerializedGlobalData>();
            globals.FieldName = "MinTasks";
            var quest = ScriptableObject.CreateInstance<FilterQuestLocalData>();
            quest.Globals = globals;
            quest.Target = ScriptableObject.CreateInstance<TaskData>();
            // A new TaskData reads 1 for MinTasks. The value then follows a new target, a later
            // change to that target's field and a new field name, so it is read on each access,
            // not fixed when assigned.
            Assert.Equal(1, (int)quest.Value);
            quest.Target = ScriptableObject.CreateInstance<TaskData>();
            quest.Target.MinTasks = 4;
            Assert.Equal(4, (int)quest.Value);
            globals.FieldName = "MaxTasks";
            Assert.Equal(2, (int)quest.Value);
        }
    }
}
