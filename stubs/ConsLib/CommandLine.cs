// Stand-in for ConsLib's command line (see Cns.cs): flags given as /x value or -x value.
using System;
using System.Collections.Generic;

namespace ConsLib
{
    /// <summary>
    /// Called with a flag's argument once it is parsed; returning false fails the parse.
    /// </summary>
    public delegate bool FlagArgHandler(CommandLineFlagArg argObj);

    /// <summary>
    /// One argument of the command line.
    /// </summary>
    public class CommandLineArg
    {
        /// <summary>
        /// The argument's value as given.
        /// </summary>
        public string argContent;
    }

    /// <summary>
    /// A flag argument and its definition.
    /// </summary>
    public class CommandLineFlagArg : CommandLineArg
    {
        public string name;
        public string description;
        public bool isRequired;
        public bool caseSensitive;
        public bool takesValue;
        public bool valueRequired;
        public FlagArgHandler handler;
        public int uses;
    }

    /// <summary>
    /// The command line's definitions and its parser.
    /// </summary>
    public class CommandLine
    {
        private int maxUses;
        private int valueArgs;
        private Cns.CmdLnHelpOption helpOption;
        private List<CommandLineFlagArg> flags = new List<CommandLineFlagArg>();

        /// <param name="maxUses">How often one flag may be given.</param>
        /// <param name="valueArgs">How many arguments after a flag make up its value.</param>
        /// <param name="helpOption">When the parser shows the usage text itself.</param>
        public CommandLine(int maxUses, int valueArgs, Cns.CmdLnHelpOption helpOption)
        {
            this.maxUses = maxUses;
            this.valueArgs = valueArgs;
            this.helpOption = helpOption;
        }

        public void DefineFlagArg(string name, string description, bool isRequired, bool caseSensitive,
            bool takesValue, bool valueRequired, FlagArgHandler handler)
        {
            CommandLineFlagArg flag = new CommandLineFlagArg();
            flag.name = name;
            flag.description = description;
            flag.isRequired = isRequired;
            flag.caseSensitive = caseSensitive;
            flag.takesValue = takesValue;
            flag.valueRequired = valueRequired;
            flag.handler = handler;
            flags.Add(flag);
        }

        /// <summary>
        /// Parses the arguments and calls each flag's handler. An unknown argument, a missing
        /// value or a handler's refusal is reported and gives false.
        /// </summary>
        public bool ParseArgs(ref string[] args)
        {
            if (Parse(args))
            {
                return true;
            }
            if (helpOption == Cns.CmdLnHelpOption.OnError)
            {
                Cns.ShowCmdLineHelp();
            }
            return false;
        }

        private bool Parse(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                CommandLineFlagArg flag = null;
                if (args[i].Length > 1 && (args[i][0] == '/' || args[i][0] == '-'))
                {
                    flag = flags.Find(f => string.Compare(f.name, args[i].Substring(1), !f.caseSensitive) == 0);
                }
                if (flag == null)
                {
                    Cns.ReportError("Unknown command-line argument: " + args[i]);
                    return false;
                }
                if (++flag.uses > maxUses)
                {
                    Cns.ReportError("The " + args[i] + " argument (" + flag.description + ") is given more than " + maxUses + " time(s).");
                    return false;
                }
                flag.argContent = null;
                if (flag.takesValue && i + valueArgs < args.Length)
                {
                    flag.argContent = string.Join(" ", args, i + 1, valueArgs);
                    i += valueArgs;
                }
                else if (flag.takesValue && flag.valueRequired)
                {
                    Cns.ReportError("The " + args[i] + " argument needs a value: " + flag.description + ".");
                    return false;
                }
                if (!flag.handler(flag))
                {
                    return false;
                }
            }
            foreach (CommandLineFlagArg flag in flags)
            {
                if (flag.isRequired && flag.uses == 0)
                {
                    Cns.ReportError("The /" + flag.name + " argument is required: " + flag.description + ".");
                    return false;
                }
            }
            return true;
        }
    }
}
