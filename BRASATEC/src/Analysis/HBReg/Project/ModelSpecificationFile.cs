/*
 * Reads a comma-separated file of task, respondent and alternate numbers into an array of triples.
 * The first row is treated as a header unless its first field parses as a number. Task and
 * respondent numbers are shifted to zero-based, while alternates keep their values. Read and
 * format errors become exceptions whose messages give the file row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using BRASATEC.Data.IO;

namespace BRASATEC.Analysis.HBReg.Project
{
    public class ModelSpecificationFile
    {
        /// <summary>
        /// List of task/respondent/alternate triples
        /// </summary>
        public Tuple<int, int, int>[] Specifications
        {
            get;
            private set;
        }

        /// <summary>
        /// Protected, so callers obtain instances through OpenFile.
        /// </summary>
        protected ModelSpecificationFile()
        {}

        /// <summary>
        /// Opens a specification file
        /// </summary>
        /// <param name="strFileName">Path to the specification file</param>
        /// <param name="locale">Culture information for locale-dependent files
        /// and information</param>
        public static ModelSpecificationFile OpenFile(string strFileName, CultureInfo locale)
        {
            // Only IOException is rewrapped with the file name; the row and header exceptions
            // below reach the caller unchanged.
            try
            {
                List<Tuple<int, int, int>> list = new List<Tuple<int, int, int>>();

                using (CSVFileReader file = CSVFileReader.Open(strFileName, locale))
                {
                    // Counts rows in the file, starting at 1, for use in error messages.
                    int count = 1;
                    
                    try
                    {
                        string[] strFields = file.ReadLine();

                        // An empty file throws here, and the catch below reports it as a
                        // header-row error.
                        if (strFields == null)
                            throw new Exception();

                        double d = 0.0;

                        // If the first field is numeric, the first row is data, so the reader
                        // rewinds and the loop reads it again. Otherwise the row is taken as a
                        // header and skipped.
                        if (double.TryParse(strFields[0], out d))
                        {
                            file.SeekToBegin();
                        }
                        else
                        {
                            //Assume header row - increment current line counter
                            count = 2;
                        }
                    }
                    catch
                    {
                        throw new Exception("There was an error attempting to read the header row.");
                    }

                    while (true)
                    {
                        string[] strFields = file.ReadLine();

                        // Reading stops at the first row that yields null or no fields.
                        if (strFields == null || strFields.Length == 0)
                            break;

                        // Only the first three columns are used, and extra columns are ignored.
                        if (strFields.Length < 3)
                        {
                            throw new Exception(
                                string.Format("There are {0} columns on row {1}, however there should be 3 columns.  Something may be wrong with the file.",
                                strFields.Length, count));
                        }

                        try
                        {
                            //Read row as: task resp alt
                            int task = Convert.ToInt32(strFields[0]) - 1;
                            // For example, the row "3,12,2" is stored as (2, 11, 2). Any text that
                            // fails to convert is reported with this row's number.
                            int resp = Convert.ToInt32(strFields[1]) - 1;
                            int alt = Convert.ToInt32(strFields[2]);

                            list.Add(new Tuple<int, int, int>(task, resp, alt));
                        }
                        catch
                        {
                            throw new Exception(string.Format("On row {0}, there was an error reading the values.  Please make sure the file is formatted correctly.", count));
                        }

                        count++;
                    }
                }

                return new ModelSpecificationFile()
                {
                    Specifications = list.ToArray()
                };
            }
            catch (System.IO.IOException exc)
            {
                throw new System.IO.IOException(
                    string.Format("The file '{0}' could not be opened.  It may be open in another application.", strFileName),
                    exc);
            }
        }
    }
}
