/*
 * Declares an internal class whose only member, a parameterless constructor, sets no state.
 */
using System;
using System.Management;
using System.Windows.Forms;
using ConsoleTables;
using iTin.Hardware.Specification.Dmi;
using Rentaro.Classes;
using Newtonsoft.Json;
using TalriNia;
using Console = System.Console;

namespace TalriNia
{
    class MainForm_LoadCompleted
    {
        /// <summary>
        /// Creating an instance has no side effects.
        /// </summary>
        public MainForm_LoadCompleted()
        {
            
        }
    }
}
