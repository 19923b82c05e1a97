/*
 * Feeds BurstResult and the shared BurstResultsDefinition a hand-built HRAM log for a four-vector,
 * two-pin pattern. The tests then check per-site totals, the overlay of failures on the pattern,
 * learning expected states, CSV export, the pin-state failure rules, and rejection of HRAM records
 * past the pattern end. The constructor registers a document manager with the composition host,
 * makes the project active, and compiles the pattern from a temporary folder. RunBurst builds one
 * site's result, and RunBurstAndGatherResults publishes it as site 0 next to a passing site 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NationalInstruments.Composition;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using Xunit;

namespace NationalInstruments.PatternBasedDigital.Model.Tests
{
    public class BurstResultTests
    {
        // Vectors: 0 looped twice (B compares H), 1 match, 2 compares L on B, 3 halt (A compares L, A masked).
        private const string Source = @"file_format_version 1.1;
timeset ts;
pattern burst (A, B)
{
start:
    repeat(2) ts 0 H; // looped
    match     ts 1 H;
              ts 1 L; // compare
    halt      ts L X;
}
";

        private readonly CompositionHost _host = new CompositionHost();
        private readonly Project _project;
        private readonly PatternDefinition _pattern;
        private readonly PatternInfo _patternInfo;

        public BurstResultTests()
        {
            var documentManager = new DocumentManager();
            _host.AddExportedValue<IDocumentManager>(documentManager);
            _project = new Project(_host);
            documentManager.ActiveProject = _project;

            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                // The pin map declares only A and B, the two pins the pattern uses.
                File.WriteAllText(Path.Combine(dir, "p.pinmap"), "<PinMap><Pins><DUTPin name=\"A\"/><DUTPin name=\"B\"/></Pins></PinMap>");
                File.WriteAllText(Path.Combine(dir, "burst.digipatsrc"), Source);
                _pattern = PatternDefinition.Create(new ElementCreateInfo(_host));
                _pattern.FromTextFile(Path.Combine(dir, "burst.digipatsrc"), new Options(), Path.Combine(dir, "p.pinmap"));
            }
            finally
            {
                // The folder is deleted in finally because the compiled pattern is already in
                // memory. This also removes it if compiling throws.
                Directory.Delete(dir, true);
            }

            // The host's record of the loaded pattern (not on disk), shared by all its HRAM records.
            _patternInfo = new PatternInfo("", "burst", _pattern.LastWriteTimeUtc, _pattern.VectorCount, false);
        }

        // Site 0's HRAM log: (cycle 0, vector 0) B fails; (1, 0) passes; (2, 1) B mismatches under match; (3, 2) B fails; (4, 3) A mismatches, masked.
        private BurstResult RunBurst(params int[] vectors)
        {
            // Cycle i maps to pattern vector vectors[i]. For example, RunBurst(0, 0, 1, 2, 3)
            // makes cycles 0 to 4, with vector 0 appearing twice.
            var records = new List<BurstCycleResult>();
            for (int i = 0; i < vectors.Length; i++)
            {
                records.Add(new BurstCycleResult(_patternInfo, i, vectors[i], -1, 1, "ts"));
            }

            // Rows are cycles and columns are pins A and B. In row 0, B expects H and reads L,
            // which is a failure. A's states 0 and 1 are drive states and are not compared.
            var expected = new[,] { { PinState._0, PinState.H }, { PinState._0, PinState.H }, { PinState._1, PinState.H }, { PinState._1, PinState.L }, { PinState.L, PinState.X } };
            var actual = new[,] { { PinState.L, PinState.L }, { PinState.L, PinState.H }, { PinState.H, PinState.L }, { PinState.H, PinState.H }, { PinState.H, PinState.L } };
            var result = BurstResult.Create(new ElementCreateInfo(_host));
            var masked = new HashSet<string> { "A" };
            // The assertions below expect the same counts a single read would give, so reading
            // again must not double them.
            for (int read = 0; read < 2; read++) // the host may read HRAM again, handing on the same masked pins
            {
                // The per-pin counts A = 1 and B = 3 add up to the TotalFailureCount of 4 asserted
                // for site 0.
                result.UpdateWithNewHRAMResults(new[] { _pattern }, false, false, records, expected, actual, new[] { "A", "B" },
                    new Dictionary<string, long> { { "A", 1 }, { "B", 3 } }, masked, DateTime.Now);
            }
            return result;
        }

        private BurstResult RunBurstAndGatherResults()
        {
            var passingSite = BurstResult.Create(new ElementCreateInfo(_host));
            // The empty HRAM arrays have zero cycles and two pins, and the pass flag is true. This
            // gives site 1 a passing result with no records.
            passingSite.UpdateWithNewHRAMResults(new[] { _pattern }, true, false, new List<BurstCycleResult>(), new PinState[0, 2], new PinState[0, 2],
                new[] { "A", "B" }, new Dictionary<string, long>(), new HashSet<string>(), DateTime.Now);
            BurstResultsDefinition.CreateShared(_project);
            // The result list and the site numbers are matched by position, so the RunBurst result
            // becomes site 0 and the passing result becomes site 1.
            BurstResultsDefinition.GetSharedBurstResults(_host).UpdateWithNewHRAMResults(_patternInfo, new[] { RunBurst(0, 0, 1, 2, 3), passingSite }, new[] { 0, 1 }, false);
            return BurstResultsDefinition.GetSharedBurstResults(_host).GetPerSiteBurstResult(0);
        }

        [Fact]
        public void Burst_GathersPerSiteResultsMergedWithThePattern()
        {
            var site0 = RunBurstAndGatherResults();

            var results = BurstResultsDefinition.GetSharedBurstResults(_host);
            Assert.Equal((2, true, "burst", true), (results.NumSites, results.HasResultsForSite(1), results.GetInitiatingPatternName(), results.IsInitiatingPattern(_pattern)));
            Assert.True(results.GetPerSiteBurstResult(1).Passed);
            // VectorCount is 5 because it counts HRAM cycles, not the pattern's four vectors.
            Assert.Equal((5, false, 4L), (site0.VectorCount, site0.Passed, site0.TotalFailureCount));
            // Site result rows follow cycles. Rows 0 and 1 are both vector 0 with label start and
            // comment looped, row 2 is vector 1 (match), row 3 is vector 2 (compare), and row 4 is
            // vector 3 (halt).
            Assert.Equal(new[] { "start", "repeat(2)", "looped" }, new[] { site0.GetVectorLabel(0), site0.GetVectorCommandAsString(0), site0.GetVectorComment(0, 0) });
            Assert.Equal(new[] { "match", "compare", "halt" }, new[] { site0.GetVectorCommandAsString(2), site0.GetVectorComment(3, 0), site0.GetVectorCommandAsString(4) });
            // A has no HRAM failures because its only mismatch, in cycle 4, is masked. B's two
            // come from cycles 0 and 3, while its FailureCount of 3 is the count passed in.
            Assert.Equal((0, 2, 3L), (site0.GetPerPinData(0).HRAMFailureCount, site0.GetPerPinData(1).HRAMFailureCount, site0.GetPerPinData(1).FailureCount));
            // Cycle 2 differs under match and cycle 4 only on the masked pin, so neither counts as
            // a failure.
            Assert.Equal(new[] { true, false, false, true, false }, new[] { 0, 1, 2, 3, 4 }.Select(v => site0.GetVectorHasFailure(v, -1)));
        }

        [Fact]
        public void Overlay_ShowsTheSiteFailuresOnThePattern_AndNullClearsIt()
        {
            _pattern.OverlayBurstResult(RunBurstAndGatherResults());

            Assert.Equal((1L, 3L, 0, 2), (_pattern.GetPerPinData(0).FailureCount, _pattern.GetPerPinData(1).FailureCount, _pattern.GetPerPinData(0).HRAMFailureCount, _pattern.GetPerPinData(1).HRAMFailureCount));
            // Once overlaid, failures are reported by pattern vector. Vector 0 fails through cycle
            // 0 and vector 2 through cycle 3.
            Assert.Equal(new[] { true, false, true, false }, new[] { 0, 1, 2, 3 }.Select(v => _pattern.GetVectorHasFailure(v, -1)));
            // Vector 0 ran twice, so it has two HRAM records.
            Assert.Equal(2, _pattern.GetNumHRAMResults(0, -1));
            // Record 1 of vector 0 on pin B is cycle 1, which expected H and read H.
            _pattern.GetHRAMPinState(new PinStateLocation(0, -1, 0, 1), 1, out var expected, out var actual, out var cycle);
            Assert.Equal((PinState.H, PinState.H, 1L), (expected, actual, cycle));

            // Starting from vector 0 with scan, pin and edge at -1 lets the search find a failure
            // on vector 0 itself. Each later call starts after the last hit.
            int vector = 0, scan = -1, pin = -1, edge = -1;
            Assert.True(_pattern.FindNextPinStateFailure(ref vector, ref scan, ref pin, ref edge));
            Assert.Equal((0, 1), (vector, pin));
            Assert.True(_pattern.FindNextPinStateFailure(ref vector, ref scan, ref pin, ref edge));
            Assert.Equal((2, 1), (vector, pin));
            // There is no failure after vector 2, so the search reports false.
            Assert.False(_pattern.FindNextPinStateFailure(ref vector, ref scan, ref pin, ref edge));
            (vector, scan, pin, edge) = (2, -1, 1, 0);
            // Searching back from vector 2, pin B, edge 0 skips that location and lands on vector
            // 0.
            Assert.True(_pattern.FindPreviousPinStateFailure(ref vector, ref scan, ref pin, ref edge));
            Assert.Equal((0, 1), (vector, pin));

            _pattern.OverlayBurstResult(null);
            // Passing null removes the HRAM information and resets B's failure counts to zero.
            Assert.Equal((false, 0L, 0), (_pattern.HasHRAMInfo, _pattern.GetPerPinData(1).FailureCount, _pattern.GetPerPinData(1).HRAMFailureCount));
        }

        // Vector 0's two records disagree on B (L, then H): a conflict. Vector 2 learns B = H.
        [Theory]
        [InlineData(LearnReplaceWith.ActualFromHRAM, LearnConflictResolution.Stop, PinState.H, PinState.L, 0, "compare")]
        [InlineData(LearnReplaceWith.ActualFromHRAM, LearnConflictResolution.SkipConflicting, PinState.H, PinState.H, 1, "compare, Learned")]
        [InlineData(LearnReplaceWith.ActualFromHRAM, LearnConflictResolution.ReplaceWithX, PinState.X, PinState.H, 2, "compare, Learned")]
        [InlineData(LearnReplaceWith.X, LearnConflictResolution.SkipConflicting, PinState.H, PinState.X, 1, "compare, Learned")]
        public void Learn_ReplacesFailingExpectedStatesAsTheProjectSettingsSay(LearnReplaceWith replaceWith, LearnConflictResolution conflicts,
            PinState vector0B, PinState vector2B, int changed, string vector2Comment)
        {
            // The learn settings belong to the host, so LearnFromHRAMOverlay reads the values set
            // here.
            var settings = LearnSettings.GetLearnSettings(_host);
            settings.ReplaceWith = replaceWith;
            settings.ConflictResolution = conflicts;
            _pattern.OverlayBurstResult(RunBurstAndGatherResults());

            _pattern.LearnFromHRAMOverlay(_ => true, out var conflictLocations, out var numChanged);

            // Vector 0's conflict is reported in every row. The change count varies: Stop changes
            // nothing, SkipConflicting changes only vector 2, and ReplaceWithX also sets vector 0
            // to X.
            Assert.Equal((1, 0, changed), (conflictLocations.Count, conflictLocations[0].VectorIndex, numChanged));
            Assert.Equal((vector0B, vector2B), (_pattern.GetPinState(new PinStateLocation(0, -1, 0, 1)), _pattern.GetPinState(new PinStateLocation(2, -1, 0, 1))));
            // The comment of a vector whose state was changed gets ", Learned" appended.
            Assert.Equal(vector2Comment, _pattern.GetVectorComment(2, 0));
        }

        [Fact]
        public void Export_WritesTheCycleListAndThePinFailureList()
        {
            var site0 = RunBurstAndGatherResults();
            var cycles = new MemoryStream();
            site0.WriteToStream(cycles);
            var failures = new MemoryStream();
            site0.WriteToStreamAsPinFailureList(failures);

            // Each cycle is one row, with actual states before expected ones. The opcode and
            // comment are quoted, and the final newline gives the trailing empty string.
            Assert.Equal(new[]
                {
                    "TimeSet,Label,Opcode,Pattern,Vector,Cycle,A Actual,B Actual,A Expected,B Expected,Comment",
                    "ts,start,\"repeat(2)\",burst,0,0,L,L,0,H,\"looped\"",
                    "ts,start,\"repeat(2)\",burst,0,1,L,H,0,H,\"looped\"",
                    "ts,,\"match\",burst,1,2,H,L,1,H,\"\"",
                    "ts,,\"\",burst,2,3,H,H,1,L,\"compare\"",
                    "ts,,\"halt\",burst,3,4,H,L,L,X,\"\"",
                    "",
                },
                Lines(cycles));
            // Only unmasked failures are listed: B in cycles 0 and 3. Cycle 2 is left out because
            // of match, and cycle 4 because A is masked.
            Assert.Equal(new[] { "Cycle,Pin,Actual,Expected", "0,B,L,H", "3,B,H,L", "" }, Lines(failures));
        }

        private static string[] Lines(MemoryStream stream) => Encoding.UTF8.GetString(stream.ToArray()).Split(new[] { Environment.NewLine }, StringSplitOptions.None);

        [Theory]
        [InlineData(PinState.L, PinState.H, false, false, true)]
        [InlineData(PinState.L, PinState.H, true, false, false)]
        [InlineData(PinState.H, PinState.Unknown, false, false, false)]
        [InlineData(PinState.Unknown, PinState.L, false, false, true)]
        [InlineData(PinState.X, PinState.H, false, false, false)]
        [InlineData(PinState.M, PinState.L, false, false, true)]
        [InlineData(PinState.V, PinState.H, false, false, false)]
        [InlineData(PinState.V, PinState.M, false, false, true)]
        [InlineData(PinState.H, PinState.V, false, false, false)]
        [InlineData(PinState.E, PinState.H, false, false, true)]
        public void IsPinStateFailure_FollowsThePinStateRules(PinState expected, PinState actual, bool masked, bool match, bool failure)
        {
            // From the rows: L against H fails unless masked, X never fails, and V passes against
            // H but fails against M. Expected Unknown fails against L, while actual Unknown
            // against expected H does not.
            Assert.Equal(failure, BurstResult.IsPinStateFailure(expected, actual, masked, match));
        }

        [Fact]
        public void HramVectorPastThePatternEnd_IsRejected()
        {
            // The pattern's vectors are 0 to 3, so a record for vector 4 must be rejected. The
            // message names both the vector and the pattern.
            var e = Assert.Throws<InvalidOperationException>(() => RunBurst(0, 0, 1, 2, 4));
            Assert.Contains("vector 4, which is not in pattern 'burst'", e.Message);
        }
    }
}
