namespace RunExample {
    class Program {
        /// <summary>
        /// Runs the demo named on the command line through the demo list, or the first one when
        /// none is named.
        /// </summary>
        static void Main(string[] args) {
            if (args.Length > 0) Javu2DExamples.JavuExamples.List.RunExample(args[0]);
            else Javu2DExamples.JavuExamples.List.RunExample(0);
        }
    }
}
