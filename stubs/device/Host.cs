// Stand-in for the host side of an Android device: a console that starts the app's launcher activity and passes it the user's typed commands.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;

namespace ObnoRo.Device
{
    public static class Host
    {
        /// <summary>The app's logs go to stderr, the screens to stdout.</summary>
        public static void Main()
        {
            var screen = Console.Out;
            Console.SetOut(Console.Error);
            Run(Console.In, screen);
        }

        /// <summary>
        /// Runs one fresh session of the app: prints the first screen, then for each command line its
        /// echo and either why it can't be done or the screen after it. Returns when the input or the
        /// app ends, or on quit.
        /// </summary>
        public static void Run(TextReader commands, TextWriter screen)
        {
            // The app's own files folder (SpecialFolder.Personal), which Android always provides.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
            using (var device = new Instrumentation(Launcher()))
            {
                screen.Write(device.Screen());
                string line;
                while (!device.Ended && (line = commands.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line == "")
                        continue;
                    screen.WriteLine("> " + line);
                    if (line == "quit")
                        break;
                    string why = device.Execute(line);
                    screen.Write(why == null ? device.Screen() : "! " + why + Environment.NewLine);
                }
            }
            screen.Flush();
        }

        /// <summary>The activity marked MainLauncher in the assemblies beside the device.</summary>
        static Type Launcher()
        {
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                }
                catch (Exception e) when (e is BadImageFormatException || e is FileLoadException || e is FileNotFoundException)
                {
                    continue;
                }
                if (!assembly.GetReferencedAssemblies().Any(a => a.Name == "Mono.Android"))
                    continue;
                var launcher = assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>() != null && t.GetCustomAttribute<ActivityAttribute>().MainLauncher);
                if (launcher != null)
                    return launcher;
            }
            throw new InvalidOperationException("no activity with MainLauncher = true beside " + AppContext.BaseDirectory);
        }
    }
}
