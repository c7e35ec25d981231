namespace E1_SimpleBlitting {
    class Program {
        static void Main(string[] args) {
            Javu2DExamples.JavuSimpleBlitting game = new Javu2DExamples.JavuSimpleBlitting();
            // Main does nothing else, so the program ends when StartGame returns.
            game.StartGame();
        }
    }
}
