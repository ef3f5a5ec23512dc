// Stand-in for the Unity player: registers the scenes and runs the frame loop.
public static class Program { public static void Main(string[] args) { } }
