/*
 * Reads options from the command line, starts the game, loads the optional input script and runs
 * for the given seconds. Bad options print the message with usage and exit with 2. Otherwise the
 * exit code is 1 if the engine counted any errors and 0 if not.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace WelmeVex.Host
{
    /// <summary>
    /// The options a player starts the game with.
    /// </summary>
    public class Options
    {
        public float Seconds = 60f;
        public int Seed = 1;
        /// <summary>
        /// Null means no script, so the game runs with no scripted input.
        /// </summary>
        public string InputFile;
        /// <summary>
        /// A relative folder resolves against the working folder.
        /// </summary>
        public string DataFolder = "data";
        public RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
        public SystemLanguage Language = SystemLanguage.English;
        public bool Sounds;

        public const string Usage =
            "usage: dotnet run --project host -- [--seconds N] [--seed N] [--input FILE] [--data FOLDER]\n" +
            "                                   [--platform NAME] [--language NAME] [--sounds]";

        public static Options Parse(string[] args)
        {
            var options = new Options();
            for (int i = 0; i < args.Length; i++)
            {
                // The value is null when the flag is last. Parsing null as a number or enum name
                // throws ArgumentNullException, an ArgumentException, which Main turns into exit
                // code 2.
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    // Options taking a value advance i past it.
                    case "--seconds": options.Seconds = float.Parse(value, CultureInfo.InvariantCulture); i++; break;
                    case "--seed": options.Seed = int.Parse(value, CultureInfo.InvariantCulture); i++; break;
                    case "--input": options.InputFile = value; i++; break;
                    case "--data": options.DataFolder = value; i++; break;
                    case "--platform": options.Platform = Enum.Parse<RuntimePlatform>(value, true); i++; break;
                    case "--language": options.Language = Enum.Parse<SystemLanguage>(value, true); i++; break;
                    case "--sounds": options.Sounds = true; break;
                    default: throw new ArgumentException($"unknown option {args[i]}\n{Usage}");
                }
            }
            return options;
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            Options options;
            try
            {
                options = Options.Parse(args);
            }
            catch (Exception exception) when (exception is ArgumentException || exception is FormatException)
            {
                Console.Error.WriteLine(exception.Message);
                return 2;
            }
            var game = Game.Start(options, Console.WriteLine);
            // The script is loaded after Start, so scene 0 is already loading before the first
            // line is applied.
            if (options.InputFile != null) game.Script = InputScript.Parse(File.ReadAllLines(options.InputFile));
            game.Run(options.Seconds);
            Console.WriteLine($"end: {Engine.Errors} errors");
            // Any error logged by the engine during the run fails the exit code.
            return Engine.Errors == 0 ? 0 : 1;
        }
    }
}
