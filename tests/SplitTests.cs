/*
 * Runs axTransSplit.exe in a temporary folder on an input file and checks the numbered pieces it
 * writes, or the message it prints when it refuses its arguments; the exit code is 0 either way.
 * It also calls axSplitterUtil.Split directly, once to see it refuse a pattern and once to name
 * pieces by a fragment of their own text.
 */
using System.IO;
using axTrans.Core;
using axTrans.Exceptions;
using Xunit;

namespace axTrans.Tests
{
    // axTransSplit.exe file boundary pattern* [do_not_keep_header] -> axSplitterUtil.Split.
    public class SplitTests
    {
        private static string Split(string dir, string input, params string[] args)
        {
            File.WriteAllText(Path.Combine(dir, "in.txt"), input);
            string stdout;
            // Even a refused call exits with 0, so the tests judge the outcome by the printed text
            // and the files.
            Assert.Equal(0, TestUtil.Run("axTransSplit.exe", dir, out stdout, args));
            return stdout;
        }

        private static string Piece(string dir, int n)
        {
            return File.ReadAllText(Path.Combine(dir, "out" + n + ".txt"));
        }

        [Fact]
        public void SplitRepeatsTheHeaderInEveryPiece()
        {
            string dir = TestUtil.TempDir();
            // The text before the first "~" is the header: "HEAD\n" opens each piece, and the * in
            // out*.txt becomes 1, 2 and 3.
            Assert.Contains("Completed.", Split(dir, "HEAD\n~A1\n~A2\n~A3\n", "in.txt", "~", "out*.txt"));
            Assert.Equal("HEAD\n~A1\n", Piece(dir, 1));
            Assert.Equal("HEAD\n~A2\n", Piece(dir, 2));
            Assert.Equal("HEAD\n~A3\n", Piece(dir, 3));
            Assert.False(File.Exists(Path.Combine(dir, "out4.txt")));

            // A file that starts with the boundary has an empty header: the boundary itself is not
            // repeated.
            string dir2 = TestUtil.TempDir();
            Split(dir2, "ISA*1~ST~\nISA*2~ST~\n", "in.txt", "ISA", "out*.txt");
            Assert.Equal("ISA*1~ST~\n", Piece(dir2, 1));
            Assert.Equal("ISA*2~ST~\n", Piece(dir2, 2));
        }

        [Fact]
        public void FourthArgumentLeavesTheHeaderInTheFirstPieceOnly()
        {
            string dir = TestUtil.TempDir();
            // Any fourth argument turns the repeated header off.
            Assert.Contains("Completed.", Split(dir, "HEAD\n~A1\n~A2\n", "in.txt", "~", "out*.txt", "x"));
            Assert.Equal("HEAD\n~A1\n", Piece(dir, 1));
            Assert.Equal("~A2\n", Piece(dir, 2));
        }

        [Fact]
        public void MissingArgumentsEmptyBoundaryAndPatternWithoutStarAreRefused()
        {
            string dir = TestUtil.TempDir();
            Assert.Contains("Parameter is missing. File to split should be the first parameter",
                Split(dir, "HEAD\n~A1\n", "in.txt", "~"));
            Assert.Contains("Error. [split_boundary_string] parameter must be provided",
                Split(dir, "HEAD\n~A1\n", "in.txt", "", "out*.txt"));
            Assert.Contains("Error. [output_file_name_pattern] parameter is missing * symbol",
                Split(dir, "HEAD\n~A1\n", "in.txt", "~", "out.txt"));
            // None of the three refused calls wrote a piece: only the input file is in the folder.
            Assert.Equal(new[] { Path.Combine(dir, "in.txt") }, Directory.GetFiles(dir));

            // Split itself refuses such a pattern too.
            Assert.Throws<axException>(() => axSplitterUtil.Split(Path.Combine(dir, "in.txt"), "~", Path.Combine(dir, "out.txt"), true));
        }

        [Fact]
        public void SplitNamesPiecesByNumberOrByAFragmentOfTheirText()
        {
            string dir = TestUtil.TempDir();
            string file = Path.Combine(dir, "in.txt");
            File.WriteAllText(file, "ST*850*0001~ST*850*0002~");
            // Numbered names need no fragment markers.
            axSplitterUtil.Split(file, "ST", Path.Combine(dir, "p*.txt"), null, null, 0, true);
            Assert.Equal("ST*850*0001~", File.ReadAllText(Path.Combine(dir, "p1.txt")));
            Assert.Equal("ST*850*0002~", File.ReadAllText(Path.Combine(dir, "p2.txt")));
            // The name runs from the second '*' to the '~' that ends the piece.
            axSplitterUtil.Split(file, "ST", Path.Combine(dir, "n*.txt"), "*", "~", 2, false);
            // For "ST*850*0001~" that span is "0001", which replaces the * in n*.txt.
            Assert.Equal("ST*850*0001~", File.ReadAllText(Path.Combine(dir, "n0001.txt")));
        }
    }
}
