// The start: builds the main scene and plays it on the input lines of standard input (see README.md).
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        MainScene.Load(args.Length > 0 ? args[0] : "InActive");
        Host.Frame();
        Host.RunLines(Console.In);
    }
}
