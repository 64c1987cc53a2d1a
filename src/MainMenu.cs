/*
 * Prints a fixed list of test choices and returns the user's reply unparsed.
 */
using System;
using System.Collections.Generic;

namespace APITester
{
    public class MainMenu
    {
        /// <summary>
        /// Display text only; nothing in this class maps a choice to an action.
        /// </summary>
        string[] mainSelections = new string[] {"1. GetFileList",
                                                "2. GetFile",
                                                "3. ProcessFile",
                                                "3a.ProcessFile (Pro)",
                                                "4. ProcessFileAsync",
                                                "5. Round trip (List, Get)",
                                                "6. Round trip (List, Get and Process)",
                                                "7. Round trip with FTP (List, Get, Process)",
                                                "8. Parse a form",
                                                "9. Multiple Files OCR",
                                                "<q> to quit"};

        public MainMenu() { }

        public string PrintMenu()
        {
            for (int i = 0; i < mainSelections.Length; i++)
            {
                Console.WriteLine(mainSelections[i]);
            }

            // Returns the raw line, which is null once standard input has ended, so a caller must
            // handle null as well as unknown text.
            return Console.ReadLine();
        }
    }
}
