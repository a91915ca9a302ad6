namespace BRASATEC.Data.HBReg
{
    public class Respondent
    {
        /// <summary>
        /// One row of the data file.
        /// </summary>
        public class Task
        {
            /// <summary>
            /// One value per column; a blank field is double.Epsilon, the missing value.
            /// </summary>
            public double[] Variables { get; set; }
        }

        public string RespondentID { get; set; }
        public Task[] Tasks { get; set; }
    }
}
