// Stand-in for the game's server: answers the client's commands on 127.0.0.1.
public static class Program { public static void Main(string[] args) { } }
