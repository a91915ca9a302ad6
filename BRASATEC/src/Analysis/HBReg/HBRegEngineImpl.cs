/*
 * Estimates a hierarchical Bayesian linear regression by Markov chain sampling. Each respondent
 * gets its own coefficient vector, drawn around an upper-level mean (theta, optionally a linear
 * function of respondent covariates) with covariance Lambda, plus a shared error scale sigma.
 * Estimate seeds the generator and runs Initialize, InitializePriorCovarianceMatrix,
 * InitializeTheta and InitializeBetas in that order. Each iteration then calls ComputeBetas,
 * ComputeLambda, ComputeTheta or ComputeThetaWithCovariates, and ComputeSigma, each step reading
 * the state the previous one left in shared fields. Retained draws go into CumulativeDraws or
 * CumulativeBetas, and the log summary and CSV outputs are built from them as temporary files
 * returned by key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using BRASATEC;
using BRASATEC.Analysis.HB;
using BRASATEC.Analysis.HBReg.Build;
using BRASATEC.Data;
using BRASATEC.Data.IO;

namespace BRASATEC.Analysis.HBReg
{
    /// <summary>
    /// All sampler state lives in instance fields, so one instance runs one estimation at a time.
    /// The column-group map in lstFirstColumnInGroup is built once and kept for the life of the
    /// instance.
    /// </summary>
    internal class HBRegEngineImpl
    {
        /// <summary>
        /// Set at the start of Estimate; every array size and loop bound below is read from its
        /// counts.
        /// </summary>
        private IDataProvider Provider;
        private ICurrentBetas CurrentBetas;
        /// <summary>
        /// Only one of CumulativeBetas and CumulativeDraws is created, chosen by SaveRandomDraws,
        /// and every later read branches on that same flag.
        /// </summary>
        private ICumulativeBetas CumulativeBetas;
        private ICumulativeDraws CumulativeDraws;
        private MultivariateNormals oMVNormals;
        /// <summary>
        /// Total rows of X over all respondents, counted in InitializeBetas; used as the
        /// denominator for the RMS error and for the number of normals drawn in ComputeSigma.
        /// </summary>
        private int iTotalTasks;
        /// <summary>
        /// CovariateCount when covariates are used, otherwise 1; this is the number of rows of
        /// theta and the length of each respondent's z vector.
        /// </summary>
        private int iNumCovariates;
        /// <summary>
        /// Length of theta stacked into one vector, VariableCount times iNumCovariates; it sizes
        /// the theta prior and the theta variance matrix.
        /// </summary>
        private int iVariablesByCovariates;
        /// <summary>
        /// Prior scale for Lambda, already multiplied by (VariableCount + PriorDegreesOfFreedom).
        /// </summary>
        private double[][] mtrxPriorCovariance;
        /// <summary>
        /// Inverse of the theta prior covariance, 0.01 on the diagonal; both theta samplers add it
        /// to their precision.
        /// </summary>
        private double[][] mtrxPriorThetaVariancesInverse;
        /// <summary>
        /// Sum over respondents of the outer product z times z-transpose, filled once in
        /// InitializeBetas.
        /// </summary>
        private double[][] mtrxZpZ;
        /// <summary>
        /// Current error standard deviation; ComputeBetas scores likelihoods with 1 / dSigma
        /// squared.
        /// </summary>
        private double dSigma;
        /// <summary>
        /// Squared error summed over respondents for the betas kept in the latest ComputeBetas
        /// pass.
        /// </summary>
        private double dSumSq;
        /// <summary>
        /// Slot for the next saved draw; Estimate advances it after each saved iteration, so it
        /// runs from 0 to SavedDrawCount - 1.
        /// </summary>
        private int iCurrentDraw;
        /// <summary>
        /// Scales Lambda to form the proposal covariance; Estimate adapts it toward the target
        /// acceptance rate every iteration.
        /// </summary>
        private double dJumpSize;
        /// <summary>
        /// Fraction of respondents whose proposal was accepted in the latest ComputeBetas pass.
        /// </summary>
        private double dAcceptanceRate;
        /// <summary>
        /// iNumCovariates rows by VariableCount columns; row j holds the coefficients that multiply
        /// covariate j.
        /// </summary>
        private double[][] mtrxTheta;
        /// <summary>
        /// Z times theta for the respondent ComputeBetas is working on; ComputeDensity reads it, so
        /// it must be filled before ComputeDensity runs.
        /// </summary>
        private double[] adZTheta;
        /// <summary>
        /// Sum over respondents of the unconstrained betas from the latest pass; ComputeTheta uses
        /// it for the theta mean.
        /// </summary>
        private double[] adSumBeta;
        /// <summary>
        /// Mean over respondents of the constrained betas, sent to the progress graph.
        /// </summary>
        private double[] adMeanConstrainedBeta;
        /// <summary>
        /// Lambda and its inverse are kept in step: ComputeLambda draws the inverse and then
        /// inverts it.
        /// </summary>
        private double[][] mtrxLambda;
        private double[][] mtrxLambdaInverse;
        /// <summary>
        /// Mean R-squared over respondents, using whichever beta each respondent kept.
        /// </summary>
        private double dMeanRSq;
        /// <summary>
        /// Scratch buffers grouped per method. They are structs held in fields and reached
        /// directly, so assigning their members changes the stored instance.
        /// </summary>
        private ComputeBetasHelpers ComputeBetasMembers;
        private ComputeCorrelationHelpers ComputeCorrelationMembers;
        private ComputeDensityHelpers ComputeDensityMembers;
        private ComputeThetaHelpers ComputeThetaMembers;
        private ComputeLambdaHelpers ComputeLambdaMembers;

        /// <summary>
        /// Returns Okay, Cancelled or Error, and catches every exception instead of propagating it.
        /// dicOutputFiles is cleared, then filled with temporary paths keyed LOG, PRC, ALP, COV,
        /// DRA, STD or CSV for each enabled output. strResults gets the last statistics text on
        /// Okay and "Error: " plus the message on failure.
        /// </summary>
        public EstimationResult Estimate(IDataProvider provider, IHBProgress progress, ref Dictionary<string, string> dicOutputFiles, ref string strResults)
        {
            // Declared outside the try so the finally block can close whichever writers were
            // opened, on success, cancel or exception.
            StreamWriter writerALP = null, writerCOV = null, writerLOG = null;
            dicOutputFiles.Clear();

            Provider = provider;

            EstimationResult status = EstimationResult.Okay;

            try
            {
                if (progress != null)
                {
                    progress.SetStatusMessage("Preparing for estimation...", 0);
                }

                int iSeed = Provider.RandomSeed;

                // A seed of 0 means use the clock: ticks modulo 10000 plus 1 gives a value from 1
                // to 10000. The chosen seed is written to the log.
                if (iSeed == 0)
                {
                    iSeed = Convert.ToInt32(DateTime.Now.Ticks % 10000) + 1;
                }

                rand.Seed(iSeed);

                // Order matters: Initialize sets iNumCovariates and allocates Lambda, and
                // InitializeTheta allocates mtrxZpZ, which InitializeBetas then zeroes and fills.
                Initialize();

                InitializePriorCovarianceMatrix();

                InitializeTheta();
                InitializeBetas();

                // Example: 1000 burn-in, 100 saved draws, skip 10 gives 2000 iterations, saved at
                // 1010, 1020, ... 2000, exactly 100. Any run of SavedDrawCount times SkipDraws
                // consecutive iterations holds exactly SavedDrawCount multiples of SkipDraws, so
                // iCurrentDraw never passes the last slot.
                int iTotalIterations = Provider.BurnInIterations + Provider.SavedDrawCount * Provider.SkipDraws;

                StringBuilder sbOutput = new StringBuilder();
                StringBuilder sbResults = new StringBuilder();

                sbOutput.AppendLine("Preliminary iterations               {0,8}", Provider.BurnInIterations);
                sbOutput.AppendLine("Draws used per case                  {0,8}", Provider.SavedDrawCount);
                sbOutput.AppendLine("Skip factor for draws used           {0,8}", Provider.SkipDraws);
                sbOutput.AppendLine("Total iterations                     {0,8}", iTotalIterations);
                sbOutput.AppendLine("Number of cases                      {0,8}", Provider.RespondentCount);
                sbOutput.AppendLine("Parameters to estimate               {0,8}", Provider.VariableCount);
                sbOutput.AppendLine("Observations per case                {0,8:F1}", (double)iTotalTasks / Provider.RespondentCount);

                if (Provider.SaveRandomDraws)
                {
                    sbOutput.AppendLine("Saving random draws");
                }
                else
                {
                    sbOutput.AppendLine("Averaging random draws");
                }

                if (iNumCovariates > 1)
                {
                    sbOutput.AppendLine("Number of covariates                 {0,8}", iNumCovariates);
                }

                if (provider.Constraints != null && provider.Constraints.Length > 0)
                {
                    sbOutput.AppendLine("Constraints in use                   {0,8}", Provider.Constraints.Length);
                }
                else
                {
                    sbOutput.AppendLine("No constraints in use");
                }

                if (Provider.LOG)
                {
                    // These temporary paths are handed back through dicOutputFiles; the caller
                    // receives the files.
                    string strLOG = Path.GetTempFileName();
                    dicOutputFiles["LOG"] = strLOG;

                    writerLOG = new StreamWriter(strLOG, false, Encoding.UTF8);
                    writerLOG.WriteLine("HB-Reg Estimation ({0} {1})", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString());
                    writerLOG.WriteLine("=====================================================");
                    writerLOG.WriteLine(sbOutput.ToString().Trim());

                    if (Provider.CustomPriorCovarianceMatrix)
                    {
                        writerLOG.WriteLine("Using custom prior-covariance matrix");
                    }
                    else
                    {
                        writerLOG.WriteLine("Prior variance                       {0,8:F2}", Provider.PriorVariance);
                        writerLOG.WriteLine("Prior degrees of freedom             {0,8}", Provider.PriorDegreesOfFreedom);
                    }

                    writerLOG.WriteLine("Random seed                          {0,8}", iSeed);
                    writerLOG.WriteLine();
                    writerLOG.WriteLine();

                    writerLOG.WriteLine("Iteration        Avg       Heter     Error       Change     Accept     Jump");
                    writerLOG.WriteLine("                 Rsq        RMS       RMS        Alpha      Rate       Size");
                }

                if (Provider.PRC)
                {
                    string strPRC = Path.GetTempFileName();
                    dicOutputFiles["PRC"] = strPRC;

                    using (StreamWriter writerPRC = new StreamWriter(strPRC, false, Encoding.UTF8))
                    {
                        for (int iRow = 0; iRow < mtrxPriorCovariance.RowCount(); iRow++)
                        {
                            // Divides out the (VariableCount + PriorDegreesOfFreedom) factor that
                            // InitializePriorCovarianceMatrix multiplied in, so the file shows the
                            // unscaled prior covariance.
                            double dElt = mtrxPriorCovariance[iRow][0] / (Provider.VariableCount + Provider.PriorDegreesOfFreedom);
                            writerPRC.Write(dElt.ToString(locale));

                            for (int j = 1; j < mtrxPriorCovariance.ColumnCount(); j++)
                            {
                                dElt = mtrxPriorCovariance[iRow][j] / (Provider.VariableCount + Provider.PriorDegreesOfFreedom);
                                writerPRC.Write("{0}{1}", locale.TextInfo.ListSeparator, dElt.ToString(locale));
                            }

                            writerPRC.WriteLine();
                        }
                    }
                }

                if (Provider.ALP)
                {
                    string strALP = Path.GetTempFileName();
                    dicOutputFiles["ALP"] = strALP;

                    writerALP = new StreamWriter(strALP, false, Encoding.UTF8);

                    // With covariates the header has two rows: the first repeats each covariate
                    // label once per variable, the second repeats all variable labels once per
                    // covariate. This matches the covariate-major order in which theta is written
                    // each iteration.
                    if (iNumCovariates > 1)
                    {
                        string strListSep = locale.TextInfo.ListSeparator;

                        writerALP.Write("Iteration");

                        foreach (string strCovariateLabel in Provider.CovariateLabels)
                        {
                            for (int q = 0; q < Provider.VariableCount; q++)
                            {
                                writerALP.Write("{0}{1}", strListSep, strCovariateLabel);
                            }
                        }

                        writerALP.WriteLine();

                        for (int q = 0; q < iNumCovariates; q++)
                        {
                            foreach (string strVariableLabel in Provider.VariableLabels)
                            {
                                writerALP.Write("{0}{1}", strListSep, strVariableLabel);
                            }
                        }

                        writerALP.WriteLine();
                    }
                    else
                    {
                        string strListSep = locale.TextInfo.ListSeparator;

                        writerALP.Write("Iteration");

                        foreach (String strVariableLabel in Provider.VariableLabels)
                        {
                            writerALP.Write("{0}{1}", strListSep, strVariableLabel);
                        }

                        writerALP.WriteLine();
                    }
                }

                if (Provider.COV)
                {
                    string strCOV = Path.GetTempFileName();
                    dicOutputFiles["COV"] = strCOV;

                    writerCOV = new StreamWriter(strCOV, false, Encoding.UTF8);

                    List<string> lstVariableLabels = new List<string>();
                    lstVariableLabels.Add("Iteration");

                    string[] astrVariableLabels = Provider.VariableLabels.ToArray();

                    // Columns follow Lambda's upper triangle row by row: for labels A, B, C they
                    // are A, A x B, A x C, B, B x C, C. This matches the loop that writes each
                    // saved Lambda.
                    for (int iLabel = 0; iLabel < astrVariableLabels.Length; iLabel++)
                    {
                        // Add individual label for this variable
                        lstVariableLabels.Add(astrVariableLabels[iLabel]);

                        // Add labels for any crosses with other variables
                        for (int j = iLabel + 1; j < astrVariableLabels.Length; j++)
                        {
                            lstVariableLabels.Add(astrVariableLabels[iLabel] + " x " + astrVariableLabels[j]);
                        }
                    }

                    writerCOV.WriteLine(CSVFile.FormatLine(lstVariableLabels, locale, true));
                }

                // Totals of lambda values
                double[] adTotalLambda = new double[Provider.VariableCount];

                if (progress != null)
                {
                    progress.Start();
                    progress.SetGraphXScale(Provider.BurnInIterations, iTotalIterations);
                    progress.SetGraphLegendText("Parameter Estimates", "Iterations", provider.Constraints != null && provider.Constraints.Length > 0 ? "Mean Constrained Beta" : "Mean Beta");
                    progress.SetVariableLabels(provider.VariableLabels.ToArray());
                }

                // Smoothed graph points for the default graph mode.
                double[] adNextPointThetaValues = new double[Provider.VariableCount];
                double dErrorSD = 0, dErrorSDAverage = 0, dMeanLambda = 0, dMeanLambdaAverage = 0, dMeanRSqAverage = 0, dAcceptanceRateAverage = 0, dChangeRMS = 0, dChangeRMSAverage = 0, dJumpSizeAverage = 0;

                iCurrentDraw = 0;

                // bSave latches on after burn-in. The other two flags seed the moving averages and
                // the smoothed graph curve with their first values.
                bool bSave = false, bNeedToInitialize = true, bNeedToInitializeNextPoint = true;

                DateTime dtStart = DateTime.Now;

                // Declared outside the loop so that afterwards it tells how many iterations ran:
                // one past the total on a normal finish, or the cancelled iteration on cancel.
                int i = 1;

                for (; i <= iTotalIterations; i++)
                {
                    // Time to start saving the random draws now?
                    bSave |= i > provider.BurnInIterations;

                    // Is this a draw to skip or should it be saved?
                    bool bSaveDraw = i % Provider.SkipDraws == 0;

                    // Snapshot of theta before this iteration's steps, used for the RMS change
                    // below.
                    double[][] mtrxOldTheta = mtrxTheta.Copy();

                    // Order of steps: betas use the previous Lambda, theta and sigma; Lambda uses
                    // the new betas but the previous theta; theta uses the new betas and new
                    // Lambda; sigma uses this pass's squared error. Reordering changes what each
                    // step conditions on.
                    ComputeBetas(bSave & bSaveDraw);
                    ComputeLambda();

                    if (Provider.UseCovariates)
                    {
                        ComputeThetaWithCovariates();
                    }
                    else
                    {
                        ComputeTheta();
                    }

                    ComputeSigma();

                    // ALP rows are written on every skip-aligned iteration, burn-in included,
                    // while COV rows are written only for saved draws.
                    if (bSaveDraw && writerALP != null)
                    {
                        writerALP.Write(i);

                        for (int j = 0; j < iNumCovariates; j++)
                        {
                            for (int k = 0; k < Provider.VariableCount; k++)
                            {
                                writerALP.Write("{0}{1}", locale.TextInfo.ListSeparator, mtrxTheta[j][k].ToString(locale));
                            }
                        }

                        writerALP.WriteLine();
                    }

                    if (bSave & bSaveDraw && writerCOV != null)
                    {
                        writerCOV.Write("{0}", i);

                        for (int j = 0; j < Provider.VariableCount; j++)
                        {
                            for (int k = j; k < Provider.VariableCount; k++)
                            {
                                writerCOV.Write("{0}{1}", locale.TextInfo.ListSeparator, mtrxLambda[j][k].ToString(locale));
                            }
                        }

                        writerCOV.WriteLine();
                    }

                    // Compute absolute change in theta estimate
                    dChangeRMS = 0;

                    for (int j = 0; j < iNumCovariates; j++)
                    {
                        for (int k = 0; k < Provider.VariableCount; k++)
                        {
                            double dChange = mtrxTheta[j][k] - mtrxOldTheta[j][k];
                            dChangeRMS += dChange * dChange;
                        }
                    }

                    // Squared changes are summed over every covariate row but divided by
                    // VariableCount only.
                    dChangeRMS = Math.Sqrt(dChangeRMS / Provider.VariableCount);

                    dMeanLambda = 0;

                    for (int j = 0; j < Provider.VariableCount; j++)
                    {
                        dMeanLambda += mtrxLambda[j][j];
                    }

                    dMeanLambda /= Provider.VariableCount;

                    // The floor keeps the RMS heterogeneity shown below, the square root of this
                    // mean, positive.
                    if (dMeanLambda < 0.0000000001)
                    {
                        dMeanLambda = 0.0000000001;
                    }

                    dErrorSD = 0;

                    // RMS residual per task; it stays 0 when the squared error is 0.
                    if (dSumSq > 0)
                    {
                        dErrorSD = Math.Sqrt(dSumSq / iTotalTasks);
                    }

                    // The first iteration seeds each average with its current value. After that
                    // the new average is 0.99 times the old plus 0.01 times the current, so an old
                    // 0.5 and a current 0.7 give 0.502.
                    if (bNeedToInitialize)
                    {
                        bNeedToInitialize = false;
                        dErrorSDAverage = dErrorSD;
                        dMeanLambdaAverage = dMeanLambda;
                        dMeanRSqAverage = dMeanRSq;
                        dAcceptanceRateAverage = dAcceptanceRate;
                        dChangeRMSAverage = dChangeRMS;
                        dJumpSizeAverage = dJumpSize;
                    }
                    else
                    {
                        dErrorSDAverage = (0.99 * dErrorSDAverage) + 0.01 * dErrorSD;
                        dMeanLambdaAverage = 0.99 * dMeanLambdaAverage + 0.01 * dMeanLambda;
                        dMeanRSqAverage = 0.99 * dMeanRSqAverage + 0.01 * dMeanRSq;
                        dAcceptanceRateAverage = 0.99 * dAcceptanceRateAverage + 0.01 * dAcceptanceRate;
                        dChangeRMSAverage = 0.99 * dChangeRMSAverage + 0.01 * dChangeRMS;
                        dJumpSizeAverage = 0.99 * dJumpSizeAverage + 0.01 * dJumpSize;
                    }

                    // Cumulate lambda's
                    if (bSave & bSaveDraw)
                    {
                        for (int j = 0; j < Provider.VariableCount; j++)
                        {
                            // Only the diagonal, the variance of variable j, is totalled.
                            adTotalLambda[j] += mtrxLambda[j][j];
                        }
                    }

                    // Print to user's progress window
                    if (progress != null)
                    {
                        // The statistics text is rebuilt only here, so strResults stays empty when
                        // no progress object is given.
                        if (bSaveDraw)
                        {
                            sbResults = new StringBuilder(sbOutput.ToString());
                            sbResults.AppendLine();
                            sbResults.AppendLine("Iteration                            {0,8}", i);
                            sbResults.AppendLine("                      Current         Average");
                            sbResults.AppendLine("Avg R-Squared        {0,8:F3}        {1,8:F3}", dMeanRSq, dMeanRSqAverage);
                            sbResults.AppendLine("RMS Heterogeneity    {0,8:F3}        {1,8:F3}", Math.Sqrt(dMeanLambda), Math.Sqrt(dMeanLambdaAverage));
                            sbResults.AppendLine("RMS Error            {0,8:F3}        {1,8:F3}", dErrorSD, dErrorSDAverage);
                            sbResults.AppendLine("RMS change in alpha                  {0,8:F3}", dChangeRMSAverage);
                            sbResults.AppendLine("Jump Size                            {0,8:F3}", dJumpSize);
                            sbResults.AppendLine("Acceptance Rate                      {0,8:F3}", dAcceptanceRateAverage);

                            // Skipped on the first iteration, when too little time has passed for
                            // a rate.
                            if (i > 1)
                            {
                                TimeSpan tsElapsed = DateTime.Now - dtStart;
                                double dIterationsPerSec = i / tsElapsed.TotalSeconds;
                                sbResults.AppendLine();
                                sbResults.AppendLine("Iterations/Sec                       {0,8:F2}", dIterationsPerSec);
                                sbResults.AppendLine("Time Elapsed              {0,19:g}", tsElapsed.ToHourlyTimeString());
                                sbResults.AppendLine("Time Remaining            {0,19:g}", TimeSpan.FromSeconds((iTotalIterations - i) / dIterationsPerSec).ToHourlyTimeString());
                            }

                            progress.SetGraphStatistics(sbResults.ToString());
                        }

                        // Check to see if it's time to print graph data
                        if (i % Provider.SkipGraph == 0)
                        {
                            switch (Provider.GraphData)
                            {
                                case GraphData.CurrentDraw:
                                    // Send current draw estimates (which should be noisier)
                                    progress.SetGraphUtilities(i, adMeanConstrainedBeta, adMeanConstrainedBeta);
                                    break;

                                default:
                                    // The default mode sends exponentially smoothed mean
                                    // constrained betas, seeded with the first values sent.
                                    if (bNeedToInitializeNextPoint)
                                    {
                                        bNeedToInitializeNextPoint = false;

                                        // Initialize values
                                        adMeanConstrainedBeta.CopyTo(adNextPointThetaValues, 0);
                                    }
                                    else
                                    {
                                        // Perform weighted averages of values for smooth curves
                                        for (int j = 0; j < Provider.VariableCount; j++)
                                        {
                                            adNextPointThetaValues[j] = (adNextPointThetaValues[j] * 0.99) + (adMeanConstrainedBeta[j] * 0.01);
                                        }
                                    }

                                    progress.SetGraphUtilities(i, adNextPointThetaValues, adNextPointThetaValues);
                                    break;
                            }
                        }

                        progress.SetStatusMessage(string.Format("Iteration {0} of {1}", i, iTotalIterations), (double)i / iTotalIterations);

                        // Cancel is checked only when a progress object is given. The break leaves
                        // status not Okay, so the output files and summary are skipped.
                        if (progress.CheckForCancel())
                        {
                            status = EstimationResult.Cancelled;
                            break;
                        }
                    }

                    // Log output
                    if (writerLOG != null && i > 0 && i % provider.SkipPrinting == 0)
                    {
                        writerLOG.WriteLine("{0,10} {1,10:F3} {2,10:F3} {3,10:F3} {4,10:F3} {5,10:F3} {6,10:F3}", i, dMeanRSq, Math.Sqrt(dMeanLambda), dErrorSD, dChangeRMS, dAcceptanceRateAverage, dJumpSizeAverage);
                    }

                    if (bSave & bSaveDraw)
                    {
                        // Advanced after ComputeBetas has already stored into the current slot.
                        iCurrentDraw++;
                    }

                    // Above the target the jump size grows by 0.1 percent, below it shrinks by 0.1
                    // percent, and at exactly the target it is unchanged. Example: 0.1 held above
                    // target for 100 iterations becomes about 0.1105. The floor stops it from
                    // collapsing.
                    if (dAcceptanceRate > Provider.TargetAcceptance)
                    {
                        dJumpSize *= 1.001;
                    }

                    if (dAcceptanceRate < Provider.TargetAcceptance)
                    {
                        dJumpSize *= 0.999;
                    }

                    if (dJumpSize < 0.0001)
                    {
                        dJumpSize = 0.0001;
                    }
                }

                // bSave is false when no iteration passed burn-in, for example with SavedDrawCount
                // 0, and then no draw-based output is written.
                if (status == EstimationResult.Okay && bSave)
                {
                    // DRA is written only when draws are saved and STD only when averaging,
                    // because each reads a store that exists only in that mode.
                    if (Provider.SaveRandomDraws)
                    {
                        if (provider.DRA)
                        {
                            // Output draw file after finishing all draws
                            string strDRA = Path.GetTempFileName();
                            dicOutputFiles["DRA"] = strDRA;

                            WriteDrawFile(strDRA, progress);
                        }
                    }
                    else
                    {
                        // Output standard deviations of point estimates, if they're available
                        if (provider.STD)
                        {
                            string strSTD = Path.GetTempFileName();
                            dicOutputFiles["STD"] = strSTD;

                            WriteStandardDeviationsFile(strSTD, progress);
                        }
                    }

                    if (provider.CSV)
                    {
                        // Output point estimates
                        string strCSV = Path.GetTempFileName();
                        dicOutputFiles["CSV"] = strCSV;

                        WritePointEstimatesFile(strCSV, progress);
                    }

                    if (writerLOG != null)
                    {
                        writerLOG.WriteLine();
                        writerLOG.WriteLine();
                        writerLOG.WriteLine("Summary of Analysis");
                        writerLOG.WriteLine();

                        if (Provider.SaveRandomDraws)
                        {
                            // Compute average estimates
                            for (int j = 0; j < Provider.VariableCount; j++)
                            {
                                adTotalLambda[j] /= Provider.SavedDrawCount;
                            }

                            double[] adSumVariance = new double[Provider.VariableCount];
                            double[] adSumBeta2 = new double[Provider.VariableCount];
                            double[] adSumBeta = new double[Provider.VariableCount];
                            double[] adSumBetaAcross = new double[Provider.VariableCount];
                            double[] adBeta = new double[Provider.VariableCount];

                            // Compute variability of estimates
                            for (int iCase = 0; iCase < Provider.RespondentCount; iCase++)
                            {
                                adSumBetaAcross.InitializeZero();

                                for (int j = 0; j < Provider.SavedDrawCount; j++)
                                {
                                    double dR2 = 0;

                                    CumulativeDraws.Get(iCase, j, ref dR2, ref adBeta);

                                    for (int k = 0; k < Provider.VariableCount; k++)
                                    {
                                        adSumBetaAcross[k] += adBeta[k];
                                        adSumBeta[k] += adBeta[k];
                                        adSumBeta2[k] += adBeta[k] * adBeta[k];
                                    }
                                }

                                for (int j = 0; j < Provider.VariableCount; j++)
                                {
                                    adSumVariance[j] += (adSumBetaAcross[j] * adSumBetaAcross[j]) / Provider.SavedDrawCount;
                                }
                            }

                            writerLOG.WriteLine("             Mean of   Mean of   t Ratio   Mean Sq   Mean Sq   F Ratio");
                            writerLOG.WriteLine("Variable        Beta  Variance  for Mean   Between    Within   Hetero-");
                            writerLOG.WriteLine("               Draws     Draws  of Betas     Cases     Cases   geneity");

                            for (int iVariable = 0; iVariable < Provider.VariableCount; iVariable++)
                            {
                                // Example, one variable, 2 cases with draws 1,3 and 5,7: sum 16,
                                // sum of squares 84, case term 8 + 72 = 80, correction 64. Total
                                // 20, between 16, mean square between 16, within (20 - 16) / 2 =
                                // 2, mean 4, F 8.
                                double dSumBetaSq = (adSumBeta[iVariable] * adSumBeta[iVariable]) / (Provider.RespondentCount * Provider.SavedDrawCount);
                                adSumBeta2[iVariable] -= dSumBetaSq;
                                adSumVariance[iVariable] -= dSumBetaSq;
                                double dMeanSqBetween = adSumVariance[iVariable] / (Provider.RespondentCount - 1);
                                double dMeanSqWithin = (adSumBeta2[iVariable] - adSumVariance[iVariable]) / (Provider.RespondentCount * (Provider.SavedDrawCount - 1));
                                double dMeanBeta = adSumBeta[iVariable] / (Provider.RespondentCount * Provider.SavedDrawCount);

                                // The t ratio divides the mean beta by the square root of the mean
                                // Lambda diagonal over (cases - 1).
                                writerLOG.WriteLine("{0,5}     {1,10:F3}{2,10:F3}{3,10:F3}{4,10:F3}{5,10:F3}{6,10:F2}",
                                                       iVariable + 1, dMeanBeta, adTotalLambda[iVariable], dMeanBeta / Math.Sqrt(adTotalLambda[iVariable] / (Provider.RespondentCount - 1)),
                                                       dMeanSqBetween, dMeanSqWithin, dMeanSqBetween / dMeanSqWithin);
                            }
                        }
                        else
                        {
                            // Compute average estimates
                            for (int j = 0; j < Provider.VariableCount; j++)
                            {
                                // In averaging mode only the mean beta per variable and the mean
                                // Lambda diagonal are reported.
                                adTotalLambda[j] /= Provider.SavedDrawCount;
                            }

                            double[] adSumBeta = new double[Provider.VariableCount];

                            for (int iCase = 0; iCase < Provider.RespondentCount; iCase++)
                            {
                                double dR2 = 0;
                                double[] adBetas = new double[Provider.VariableCount];
                                // GetAverage's fourth output is filled but not used here.
                                double[] adSecondMoment = new double[Provider.VariableCount];  // ignored          

                                CumulativeBetas.GetAverage(iCase, ref dR2, ref adBetas, ref adSecondMoment);

                                for (int j = 0; j < Provider.VariableCount; j++)
                                {
                                    adSumBeta[j] += adBetas[j];
                                }
                            }

                            for (int iVariable = 0; iVariable < Provider.VariableCount; iVariable++)
                            {
                                adSumBeta[iVariable] /= Provider.RespondentCount;
                            }

                            writerLOG.WriteLine("             Mean of   Mean of");
                            writerLOG.WriteLine("Variable        Beta  Variance");

                            for (int iVariable = 0; iVariable < Provider.VariableCount; iVariable++)
                            {
                                writerLOG.WriteLine("{0,5}     {1,10:F3}{2,10:F3}", iVariable + 1, adSumBeta[iVariable], adTotalLambda[iVariable]);
                            }
                        }

                        // Fraction of respondents per variable, printed below as a percentage.
                        double[] adTRatios = ComputeCaseTRatios(progress);

                        writerLOG.WriteLine();
                        writerLOG.WriteLine("Variable      % of respondents with t-ratio for beta absolute value > 1.96");

                        for (int j = 0; j < Provider.VariableCount; j++)
                        {
                            writerLOG.WriteLine("{0,4}      {1,8:F1}", j + 1, adTRatios[j] * 100);
                        }
                    }
                }

                if (i > 0 && writerLOG != null)
                {
                    writerLOG.WriteLine();

                    TimeSpan tsElapsed = DateTime.Now - dtStart;

                    if (tsElapsed.TotalHours > 1.0)
                    {
                        // On Okay the loop exited with i one past the last iteration, hence the
                        // subtraction. On cancel, i itself was completed.
                        writerLOG.WriteLine("This session did {0} iterations in {1} hours, {2} minutes.", i - (status == EstimationResult.Okay ? 1 : 0), Math.Floor(tsElapsed.TotalHours), tsElapsed.Minutes);
                    }
                    else
                    {
                        writerLOG.WriteLine("This session did {0} iterations in {1} minutes, {2} seconds.", i - (status == EstimationResult.Okay ? 1 : 0), tsElapsed.Minutes, tsElapsed.Seconds);
                    }
                }

                /////////////////////////////////////////////////////////////////
                // Signal end of session
                /////////////////////////////////////////////////////////////////
                if (progress != null)
                {
                    progress.SetStatusMessage("Finished", 1.0);
                    progress.Finished(status);
                }

                if (status == EstimationResult.Okay)
                {
                    // On cancel strResults is left as the caller passed it.
                    strResults = sbResults.ToString();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any step end up here, including those thrown by ComputeSigma and
                // Constrain; the progress object is told the run finished with Error.
                strResults = "Error: " + ex.Message;
                status = EstimationResult.Error;

                if (progress != null)
                {
                    progress.SetStatusMessage(strResults, 0.0);
                    progress.Finished(status);
                }
            }
            finally
            {
                if (writerALP != null)
                {
                    writerALP.Close();
                }

                if (writerCOV != null)
                {
                    writerCOV.Close();
                }

                if (writerLOG != null)
                {
                    writerLOG.Close();
                }
            }

            return status;
        }


        /// <summary>
        /// Sizes everything from the provider and allocates the per-method scratch buffers once, so
        /// the iteration loop reuses them.
        /// </summary>
        private void Initialize()
        {
            // Without covariates theta has a single row.
            iNumCovariates = Provider.UseCovariates ? Provider.CovariateCount : 1;
            iVariablesByCovariates = Provider.VariableCount * iNumCovariates;

            CurrentBetas = BRASATEC.Analysis.HBReg.CurrentBetas.Create(Provider.RespondentCount, iNumCovariates, Provider.VariableCount);

            if (Provider.SaveRandomDraws)
            {
                CumulativeDraws = BRASATEC.Analysis.HBReg.CumulativeDraws.Create(Provider.RespondentCount, Provider.SavedDrawCount, Provider.VariableCount);
            }
            else
            {
                CumulativeBetas = BRASATEC.Analysis.HBReg.CumulativeBetas.Create(Provider.RespondentCount, Provider.VariableCount);
            }

            oMVNormals = new MultivariateNormals(rand);

            // Starting error scale 1 and proposal jump size 0.1.
            dSigma = 1.0;
            dJumpSize = 0.1;

            mtrxLambda = Provider.VariableCount.AllocateMatrix<double>();
            mtrxLambdaInverse = Provider.VariableCount.AllocateMatrix<double>();

            adSumBeta = new double[Provider.VariableCount];
            adMeanConstrainedBeta = new double[Provider.VariableCount];

            ComputeBetasMembers.mtrxCovariances = Provider.VariableCount.AllocateMatrix<double>();
            ComputeBetasMembers.adZ = new double[iNumCovariates];
            ComputeBetasMembers.adBeta = new double[Provider.VariableCount];
            ComputeBetasMembers.adNewBeta = new double[Provider.VariableCount];
            ComputeBetasMembers.adBetaDelta = new double[Provider.VariableCount];
            ComputeBetasMembers.adConstrainedBeta = new double[Provider.VariableCount];
            ComputeBetasMembers.adConstrainedNewBeta = new double[Provider.VariableCount];
            ComputeBetasMembers.adSumBeta = new double[Provider.VariableCount];
            ComputeBetasMembers.adSumBeta2 = new double[Provider.VariableCount];

            ComputeDensityMembers.adTemp = new double[Provider.VariableCount];

            ComputeLambdaMembers.mtrxCovariances = Provider.VariableCount.AllocateMatrix<double>();
            ComputeLambdaMembers.adTemp = new double[Provider.VariableCount];
        }

        /// <summary>
        /// Builds the prior scale for Lambda. A custom matrix is copied as given; otherwise the
        /// matrix is block diagonal by VariableGroups. The final loop runs over VariableCount, so a
        /// custom matrix must be at least that size. Example: PriorVariance 1, groups [2, 1], 3
        /// variables, 5 degrees of freedom gives scale 8 and rows [16, 8, 0], [8, 16, 0], [0, 0,
        /// 8].
        /// </summary>
        private void InitializePriorCovarianceMatrix()
        {
            if (Provider.CustomPriorCovarianceMatrix)
            {
                double[,] dblPriorCovElts = Provider.PriorCovarianceMatrixInfo.GetPriorCovarianceMatrix();

                mtrxPriorCovariance = dblPriorCovElts.RowCount().AllocateMatrix<double>();

                for (int i = 0; i < dblPriorCovElts.RowCount(); i++)
                {
                    for (int j = 0; j < dblPriorCovElts.ColumnCount(); j++)
                    {
                        mtrxPriorCovariance[i][j] = dblPriorCovElts[i, j];
                    }
                }
            }
            else
            {
                mtrxPriorCovariance = Provider.VariableCount.AllocateMatrix<double>();

                int[] aiVariableGroups = Provider.VariableGroups.ToArray();

                // Index of the first variable in the current group; it advances by each group's
                // size.
                int iNextFirstDiagonal = 0;

                for (int i = 0; i < aiVariableGroups.Length; i++)
                {
                    // Within a multi-variable group the diagonal is twice PriorVariance and every
                    // off-diagonal pair is PriorVariance, mirrored to keep the matrix symmetric.
                    if (aiVariableGroups[i] > 1)
                    {
                        for (int j = 0; j < aiVariableGroups[i]; j++)
                        {
                            for (int k = j; k < aiVariableGroups[i]; k++)
                            {
                                if (j == k)
                                {
                                    // Diagonal
                                    mtrxPriorCovariance[iNextFirstDiagonal + j][iNextFirstDiagonal + k] = Provider.PriorVariance * 2;
                                }
                                else
                                {
                                    // Off-diagonal
                                    mtrxPriorCovariance[iNextFirstDiagonal + j][iNextFirstDiagonal + k] = Provider.PriorVariance;
                                    mtrxPriorCovariance[iNextFirstDiagonal + k][iNextFirstDiagonal + j] = mtrxPriorCovariance[iNextFirstDiagonal + j][iNextFirstDiagonal + k];
                                }
                            }
                        }

                        iNextFirstDiagonal += aiVariableGroups[i];
                    }
                    else
                    {
                        // only one question in this group...diagonal elt should be priorVariance
                        mtrxPriorCovariance[iNextFirstDiagonal][iNextFirstDiagonal] = Provider.PriorVariance;
                        iNextFirstDiagonal++;
                    }
                }
            }

            // Multiply entire mtrxPriorCovariance by (m + df)
            for (int i = 0; i < Provider.VariableCount; i++)
            {
                for (int j = 0; j < Provider.VariableCount; j++)
                {
                    mtrxPriorCovariance[i][j] *= Provider.VariableCount + Provider.PriorDegreesOfFreedom;
                }
            }
        }

        /// <summary>
        /// Theta's prior is independent with variance 100 per stacked element, so its inverse has
        /// 0.01 on the diagonal. Also allocates theta as iNumCovariates by VariableCount and the
        /// scratch buffers for both theta samplers.
        /// </summary>
        private void InitializeTheta()
        {
            double[][] mtrxPriorThetaVariances = iVariablesByCovariates.AllocateMatrix<double>();

            for (int iDiagonal = 0; iDiagonal < iVariablesByCovariates; iDiagonal++)
            {
                mtrxPriorThetaVariances[iDiagonal][iDiagonal] = 100;
            }

            mtrxPriorThetaVariancesInverse = mtrxPriorThetaVariances.Inverse();
            mtrxZpZ = iNumCovariates.AllocateMatrix<double>();
            adZTheta = new double[Provider.VariableCount];
            mtrxTheta = iNumCovariates.AllocateMatrix<double>(Provider.VariableCount);

            ComputeThetaMembers.adBetas = new double[Provider.VariableCount];
            ComputeThetaMembers.adZ = new double[iNumCovariates];
            ComputeThetaMembers.mtrxV = iVariablesByCovariates.AllocateMatrix<double>();
            ComputeThetaMembers.adSumZpLambdaInvBStar = new double[Provider.VariableCount * iNumCovariates];
            ComputeThetaMembers.adLambdaInvBeta = new double[Provider.VariableCount];
            ComputeThetaMembers.adU = new double[Provider.VariableCount * iNumCovariates];
            ComputeThetaMembers.adTheta = new double[Provider.VariableCount * iNumCovariates];

            ComputeLambdaMembers.adZ = new double[iNumCovariates];
        }

        private void InitializeBetas()
        {
            mtrxLambda.InitializeZero();

            // Initialize mtrxLambda = I * m and mtrxLambdaInverse = I / m
            for (int i = 0; i < Provider.VariableCount; i++)
            {
                mtrxLambda[i][i] = Provider.VariableCount;
                mtrxLambdaInverse[i][i] = 1.0 / Provider.VariableCount;
            }

            mtrxZpZ.InitializeZero();

            // Initialize the values of z and beta for later use when optimizing them
            double[] adZ = null;
            // A new array is all zeros; constrained, it becomes the common starting beta.
            double[] adBeta = new double[Provider.VariableCount];
            double[] adConstrainedBeta = new double[Provider.VariableCount];

            Constrain(adBeta, ref adConstrainedBeta);

            iTotalTasks = 0;

            for (int i = 0; i < Provider.RespondentCount; i++)
            {
                BuildRespondent respondent = Provider.GetRespondent(i);

                // A respondent without demographics gets z = [1] and adds 1 to ZpZ[0][0], so that
                // cell then counts such respondents.
                if (respondent.Demographics == null || respondent.Demographics.Length == 0)
                {
                    adZ = new double[] { 1 };
                    mtrxZpZ[0][0]++;
                }
                else
                {
                    adZ = respondent.Demographics;

                    // ZpZ[l][m] = ZpZ[l][m] + z_i[l]*z_i[m] for l and m from 1 to k
                    for (int j = 0; j < iNumCovariates; j++)
                    {
                        for (int k = 0; k < iNumCovariates; k++)
                        {
                            mtrxZpZ[j][k] += adZ[j] * adZ[k];
                        }
                    }
                }

                iTotalTasks += respondent.X.RowCount();

                // Usually 0 for the zero start, since constant predictions make ComputeCorrelation
                // return 0.
                double dR2 = ComputeCorrelation(respondent.X, respondent.Y, adConstrainedBeta);
                CurrentBetas.Set(i, dR2, adZ, adConstrainedBeta);

                if (!Provider.SaveRandomDraws)
                {
                    CumulativeBetas.Add(i, 0, adBeta, true);
                }
            }
        }

        /// <summary>
        /// Runs one Metropolis step per respondent. It proposes beta + delta with delta normal with
        /// covariance jump size times Lambda. The constrained betas are scored by likelihood, the
        /// unconstrained ones by prior density around Z times theta, and the proposal is accepted
        /// with probability min(1, exp(difference)). It totals squared error, R-squared,
        /// acceptances and beta sums for the later steps. When bSaveThisDraw is set, constrained
        /// betas go to the current draw slot or the running averages.
        /// </summary>
        private void ComputeBetas(bool bSaveThisDraw)
        {
            double dSigmaSq = 0;
            double dNewSigmaSq = 0;

            // Reset because each is a total over this pass only.
            dAcceptanceRate = 0;
            dMeanRSq = 0;
            dSumSq = 0;

            adSumBeta.InitializeZero();     // to be used when computing theta distribution
            adMeanConstrainedBeta.InitializeZero();

            // Prepare values for drawing the new betas
            for (int i = 0; i < Provider.VariableCount; i++)
            {
                for (int j = 0; j < Provider.VariableCount; j++)
                {
                    // Replaced by its Cholesky factor below, which DrawNormalVector uses to shape
                    // the proposal.
                    ComputeBetasMembers.mtrxCovariances[i][j] = dJumpSize * mtrxLambda[i][j];
                }
            }

            ComputeBetasMembers.mtrxCovariances = ComputeBetasMembers.mtrxCovariances.Cholesky();

            // Precision from sigma, for example sigma 0.5 gives 4.
            double dSigmaM2 = 1.0 / (dSigma * dSigma);

            for (int i = 0; i < Provider.RespondentCount; i++)
            {
                // Get information for this respondent
                BuildRespondent respondent = Provider.GetRespondent(i);

                // Get previous Zi and beta(i) from storage set
                double dR2 = 0;
                // Fetches the stored unconstrained beta, z and R-squared; the fetched R-squared is
                // kept if the proposal is rejected.
                CurrentBetas.Get(i, ref dR2, ref ComputeBetasMembers.adZ, ref ComputeBetasMembers.adBeta);

                // Compute current version of Z*theta
                adZTheta.InitializeZero();

                for (int j = 0; j < iNumCovariates; j++)
                {
                    for (int k = 0; k < Provider.VariableCount; k++)
                    {
                        adZTheta[k] += ComputeBetasMembers.adZ[j] * mtrxTheta[j][k];
                    }
                }

                // Generate new proposal value
                oMVNormals.DrawNormalVector(ref ComputeBetasMembers.adBetaDelta, ComputeBetasMembers.mtrxCovariances);

                for (int k = 0; k < Provider.VariableCount; k++)
                {
                    ComputeBetasMembers.adNewBeta[k] = ComputeBetasMembers.adBeta[k] + ComputeBetasMembers.adBetaDelta[k];
                }

                // Constrain new proposal value (if any constraints necessary)
                Constrain(ComputeBetasMembers.adBeta, ref ComputeBetasMembers.adConstrainedBeta);
                Constrain(ComputeBetasMembers.adNewBeta, ref ComputeBetasMembers.adConstrainedNewBeta);

                // Compute first probability for this respondent
                double dProb1 = ComputeProbability(respondent.X, respondent.Y, ComputeBetasMembers.adConstrainedBeta, dSigmaM2, ref dSigmaSq);

                // Compute first density for this respondent
                double dDens1 = ComputeDensity(ComputeBetasMembers.adBeta);

                // Compute correlation for next set of computations
                // dR2 means dRSq
                double dNewR2 = ComputeCorrelation(respondent.X, respondent.Y, ComputeBetasMembers.adConstrainedNewBeta);

                double dProb2 = ComputeProbability(respondent.X, respondent.Y, ComputeBetasMembers.adConstrainedNewBeta, dSigmaM2, ref dNewSigmaSq);

                double dDens2 = ComputeDensity(ComputeBetasMembers.adNewBeta);

                // Start with the R-squared and squared error of the current betas
                double dUseRSq = dR2;
                double dUseSigmaSq = dSigmaSq;

                // Compute probability of making this jump
                double dProb = Math.Exp((dProb2 + dDens2) - (dProb1 + dDens1));

                // See if new value should be accepted and re-assign data
                if (rand.NextDouble(1.0) <= dProb)
                {
                    dAcceptanceRate++;
                    dUseRSq = dNewR2;
                    dUseSigmaSq = dNewSigmaSq;

                    ComputeBetasMembers.adNewBeta.CopyTo(ComputeBetasMembers.adBeta, 0);
                    ComputeBetasMembers.adConstrainedNewBeta.CopyTo(ComputeBetasMembers.adConstrainedBeta, 0);

                    // Only accepted proposals are written back; a rejection leaves the stored beta
                    // and R-squared unchanged.
                    CurrentBetas.Set(i, dUseRSq, ComputeBetasMembers.adZ, ComputeBetasMembers.adBeta);
                }

                // Cumulate the r-square and sum of squared error
                dSumSq += dUseSigmaSq;
                dMeanRSq += dUseRSq;

                // Cumulate betas for computing theta and the mean constrained beta
                for (int j = 0; j < Provider.VariableCount; j++)
                {
                    // Unconstrained sums feed the theta step; constrained sums feed the graph.
                    adSumBeta[j] += ComputeBetasMembers.adBeta[j];
                    adMeanConstrainedBeta[j] += ComputeBetasMembers.adConstrainedBeta[j];
                }

                // Store draw
                if (bSaveThisDraw)
                {
                    // Stored values are the constrained betas, and iCurrentDraw is advanced by
                    // Estimate after this call.
                    if (Provider.SaveRandomDraws)
                    {
                        CumulativeDraws.Set(i, iCurrentDraw, dUseRSq, ComputeBetasMembers.adConstrainedBeta);
                    }
                    else
                    {
                        CumulativeBetas.Add(i, dUseRSq, ComputeBetasMembers.adConstrainedBeta, false);
                    }
                }
            }

            // Compute average acceptance rate for this draw
            dAcceptanceRate /= Provider.RespondentCount;

            // Compute new average beta
            for (int i = 0; i < Provider.VariableCount; i++)
            {
                adMeanConstrainedBeta[i] /= Provider.RespondentCount;
            }

            // Compute average R-squared
            dMeanRSq /= Provider.RespondentCount;
        }

        /// <summary>
        /// Returns the squared correlation between the predictions X times beta and Y, using
        /// population moments. Example: predictions [0, 2] and Y [1, 3] give covariance 1 and
        /// variances 1 and 1, so the result is 1. Returns 0 when either side has zero variance, as
        /// with a zero beta. Overwrites the shared adXBeta buffer.
        /// </summary>
        private double ComputeCorrelation(double[][] aadX, double[] adY, double[] adBeta)
        {
            int iRowCount = aadX.RowCount();

            ComputeCorrelationMembers.adXBeta = aadX.Multiply(adBeta);

            double dSumX = ComputeCorrelationMembers.adXBeta.Sum();
            double dSumY = adY.Sum();

            double dSumX2 = ComputeCorrelationMembers.adXBeta.Select(x => x * x).Sum();
            double dSumY2 = adY.Select(y => y * y).Sum();

            double dSumXY = ComputeCorrelationMembers.adXBeta.Select((x, i) => x * adY[i]).Sum();

            dSumX /= iRowCount;
            dSumY /= iRowCount;
            dSumXY /= iRowCount;

            dSumX2 /= iRowCount;
            dSumY2 /= iRowCount;

            // Turns raw second moments into covariance and variances by subtracting the products
            // of the means.
            dSumXY -= (dSumX * dSumY);
            dSumX2 -= (dSumX * dSumX);
            dSumY2 -= (dSumY * dSumY);

            if (dSumX2 == 0 || dSumY2 == 0)
            {
                return 0;
            }

            return dSumXY * dSumXY / (dSumX2 * dSumY2);
        }

        /// <summary>
        /// Gaussian log-likelihood up to a constant, -0.5 times squared error times the precision:
        /// a squared error of 8 with precision 0.25 gives -1. The ref parameter named dSumSq hides
        /// the field of that name, so only the caller's variable receives the squared error.
        /// </summary>
        private double ComputeProbability(double[][] aadX, double[] adY, double[] adBeta, double dSigmaM2, ref double dSumSq)
        {
            ComputeCorrelationMembers.adXBeta = aadX.Multiply(adBeta);
            dSumSq = adY.Select((y, i) => (y - ComputeCorrelationMembers.adXBeta[i]) * (y - ComputeCorrelationMembers.adXBeta[i])).Sum();
            return -0.5 * dSumSq * dSigmaM2;
        }

        /// <summary>
        /// Log normal density of beta around Z times theta with covariance Lambda, up to a
        /// constant: -0.5 times d'Lambda^-1 d. It reads adZTheta set by ComputeBetas and the
        /// current Lambda inverse. Example, one variable: inverse 0.5, beta 3 and Z times theta 1
        /// give d = 2 and a result of -1.
        /// </summary>
        private double ComputeDensity(double[] adBeta)
        {
            adBeta.CopyTo(ComputeDensityMembers.adTemp, 0);

            for (int i = 0; i < Provider.VariableCount; i++)
            {
                ComputeDensityMembers.adTemp[i] -= adZTheta[i];
            }

            double dTemp2 = 0;
            double dTemp = 0;
            double[] adTemp3 = null;

            for (int i = 0; i < Provider.VariableCount; i++)
            {
                dTemp = ComputeDensityMembers.adTemp[i];
                adTemp3 = mtrxLambdaInverse[i];

                for (int j = 0; j < Provider.VariableCount; j++)
                {
                    dTemp2 += dTemp * ComputeDensityMembers.adTemp[j] * adTemp3[j];
                }
            }

            return dTemp2 / -2;
        }

        /// <summary>
        /// Draws Lambda from its conditional. The scale is the prior plus the sum of residual outer
        /// products, residual = stored unconstrained beta minus Z times theta, using theta from the
        /// previous iteration. Lambda inverse is built as the sum of outer products of normal
        /// vectors with covariance equal to the inverse of that scale, and Lambda is its inverse.
        /// </summary>
        private void ComputeLambda()
        {
            // Copied because the prior is reused unchanged every iteration.
            ComputeLambdaMembers.mtrxCovariances = mtrxPriorCovariance.Copy();

            double dTemp = 0;
            double[] adTemp2 = null;

            for (int i = 0; i < Provider.RespondentCount; i++)
            {
                // adTemp receives the stored beta, and the residual is formed in place by
                // subtracting Z times theta.
                CurrentBetas.Get(i, ref ComputeLambdaMembers.adZ, ref ComputeLambdaMembers.adTemp);

                for (int j = 0; j < iNumCovariates; j++)
                {
                    dTemp = ComputeLambdaMembers.adZ[j];
                    adTemp2 = mtrxTheta[j];

                    for (int k = 0; k < Provider.VariableCount; k++)
                    {
                        ComputeLambdaMembers.adTemp[k] -= dTemp * adTemp2[k];
                    }
                }

                for (int j = 0; j < Provider.VariableCount; j++)
                {
                    dTemp = ComputeLambdaMembers.adTemp[j];
                    adTemp2 = ComputeLambdaMembers.mtrxCovariances[j];

                    for (int k = 0; k < Provider.VariableCount; k++)
                    {
                        adTemp2[k] += dTemp * ComputeLambdaMembers.adTemp[k];
                    }
                }
            }

            ComputeLambdaMembers.mtrxCovariances = ComputeLambdaMembers.mtrxCovariances.Inverse();
            ComputeLambdaMembers.mtrxCovariances = ComputeLambdaMembers.mtrxCovariances.Cholesky();

            // Zeroed because the draw loop below adds into it.
            mtrxLambdaInverse.InitializeZero();

            // Example: 200 respondents, 5 variables and 5 prior degrees of freedom give 210 outer
            // products.
            int iNumDraws = Provider.RespondentCount + Provider.VariableCount + Provider.PriorDegreesOfFreedom;

            for (int i = 0; i < iNumDraws; i++)
            {
                oMVNormals.DrawNormalVector(ref ComputeLambdaMembers.adTemp, ComputeLambdaMembers.mtrxCovariances);

                for (int j = 0; j < Provider.VariableCount; j++)
                {
                    dTemp = ComputeLambdaMembers.adTemp[j];
                    adTemp2 = mtrxLambdaInverse[j];

                    for (int k = 0; k < Provider.VariableCount; k++)
                    {
                        adTemp2[k] += dTemp * ComputeLambdaMembers.adTemp[k];
                    }
                }
            }

            mtrxLambda = mtrxLambdaInverse.Inverse();
        }

        /// <summary>
        /// Without covariates theta is drawn from a normal with variance V = (respondents times
        /// Lambda^-1 + prior^-1)^-1 and mean V times Lambda^-1 times the beta sum. Only row 0 is
        /// written. Example, one variable: inverse 1, 100 respondents, beta sum 250 give V about
        /// 0.009999 and mean about 2.49975.
        /// </summary>
        private void ComputeTheta()
        {
            // Construct variance of theta distribution
            for (int i = 0; i < Provider.VariableCount; i++)
            {
                for (int j = 0; j < Provider.VariableCount; j++)
                {
                    ComputeThetaMembers.mtrxV[i][j] = (mtrxLambdaInverse[i][j] * Provider.RespondentCount) + mtrxPriorThetaVariancesInverse[i][j];
                }
            }

            // The mean must be computed from the inverted V before V is replaced by its Cholesky
            // factor.
            ComputeThetaMembers.mtrxV = ComputeThetaMembers.mtrxV.Inverse();

            ComputeThetaMembers.adLambdaInvBeta = mtrxLambdaInverse.Multiply(adSumBeta);
            ComputeThetaMembers.adU = ComputeThetaMembers.mtrxV.Multiply(ComputeThetaMembers.adLambdaInvBeta);

            ComputeThetaMembers.mtrxV = ComputeThetaMembers.mtrxV.Cholesky();

            // Now actually compute theta
            oMVNormals.DrawNormalVector(ref ComputeThetaMembers.adTheta, ComputeThetaMembers.adU, ComputeThetaMembers.mtrxV);

            for (int i = 0; i < Provider.VariableCount; i++)
            {
                mtrxTheta[0][i] = ComputeThetaMembers.adTheta[i];
            }
        }

        /// <summary>
        /// General case: V = (Z'Z Kronecker Lambda^-1 + prior^-1)^-1, and the mean is V times the
        /// sum of z Kronecker Lambda^-1 beta. The stacked vector is covariate-major: element c
        /// times VariableCount plus v, so with 3 variables element 4 becomes theta row 1, column 1.
        /// </summary>
        private void ComputeThetaWithCovariates()
        {
            // V = Z'Z x Lambda^-1 + Vtheta^-1
            ComputeThetaMembers.mtrxV = mtrxZpZ.Kronecker(mtrxLambdaInverse);

            for (int i = 0; i < iVariablesByCovariates; i++)
            {
                for (int j = 0; j < iVariablesByCovariates; j++)
                {
                    ComputeThetaMembers.mtrxV[i][j] += mtrxPriorThetaVariancesInverse[i][j];
                }
            }

            ComputeThetaMembers.mtrxV = ComputeThetaMembers.mtrxV.Inverse();
            ComputeThetaMembers.adSumZpLambdaInvBStar.InitializeZero();

            for (int i = 0; i < Provider.RespondentCount; i++)
            {
                // Uses each respondent's current unconstrained betas as left by ComputeBetas.
                CurrentBetas.Get(i, ref ComputeThetaMembers.adZ, ref ComputeThetaMembers.adBetas);

                ComputeThetaMembers.adLambdaInvBeta = mtrxLambdaInverse.Multiply(ComputeThetaMembers.adBetas);
                ComputeThetaMembers.adZpLambdaInvBeta = ComputeThetaMembers.adZ.Kronecker(ComputeThetaMembers.adLambdaInvBeta);

                for (int j = 0; j < iVariablesByCovariates; j++)
                {
                    ComputeThetaMembers.adSumZpLambdaInvBStar[j] += ComputeThetaMembers.adZpLambdaInvBeta[j];
                }
            }

            ComputeThetaMembers.adU = ComputeThetaMembers.mtrxV.Multiply(ComputeThetaMembers.adSumZpLambdaInvBStar);
            ComputeThetaMembers.mtrxV = ComputeThetaMembers.mtrxV.Cholesky();

            oMVNormals.DrawNormalVector(ref ComputeThetaMembers.adTheta, ComputeThetaMembers.adU, ComputeThetaMembers.mtrxV);

            int m = 0;

            for (int i = 0; i < iNumCovariates; i++)
            {
                for (int j = 0; j < Provider.VariableCount; j++)
                {
                    mtrxTheta[i][j] = ComputeThetaMembers.adTheta[m++];
                }
            }
        }

        /// <summary>
        /// Draws sigma. dSigmaMean is the RMS residual; iTotalTasks standard normals are each
        /// divided by it and squared, and sigma is 1 over the square root of their mean. Since a
        /// squared standard normal averages 1, sigma lands near dSigmaMean. Example: squared error
        /// 400 over 100 tasks gives dSigmaMean 2, so sigma comes out near 2.
        /// </summary>
        private void ComputeSigma()
        {
            double dSigmaMean = 0;

            if (dSumSq > 0)
            {
                dSigmaMean = Math.Sqrt(dSumSq / iTotalTasks);
            }

            double dSigmaTemp = 0;

            for (int i = 0; i < iTotalTasks; i++)
            {
                double dRandom = oMVNormals.DrawNormal() / dSigmaMean;
                dSigmaTemp += dRandom * dRandom;
            }

            dSigma = 1.0 / Math.Sqrt(dSigmaTemp / iTotalTasks);

            // When the squared error is zero, dSigmaMean stays 0, nonzero draws become infinite
            // and sigma comes out zero; the exception then ends the run with Error status.
            if (dSigma == 0)
            {
                throw new Exception("The current estimate of sigma is zero.");
            }
        }

        /// <summary>
        /// Copies the input to the output, then adjusts the copy pass after pass until a full pass
        /// changes nothing, or throws after 10000 passes. The input array is not modified. Each
        /// constraint pair [iType1, iType2] picks a rule from sentinel values and signs. The 0.0001
        /// offsets leave a strict margin once a rule is met.
        /// </summary>
        private void Constrain(double[] adUtilities, ref double[] adConstrainedUtilities)
        {
            adUtilities.CopyTo(adConstrainedUtilities, 0);

            if (Provider.Constraints == null || Provider.Constraints.Length == 0)
            {
                return;
            }

            // The column-to-group map is built on the first constrained call only.
            if (lstFirstColumnInGroup.Count == 0)
            {
                ComputeFirstColumnInGroup();
            }

            double type1VsMaxMinAdj = 0.0001;

            int iIterationThisConstraint = 0;
            int iMaxIterationsOfConstraints = 10000;

            for (iIterationThisConstraint = 0; iIterationThisConstraint < iMaxIterationsOfConstraints; iIterationThisConstraint++)
            {
                bool bValueChanged = false;

                for (int j = 0; j < Provider.Constraints.Length; j++)
                {
                    int iType1 = Provider.Constraints[j][0];
                    int iType2 = Provider.Constraints[j][1];
                    int iFirstInGroup;
                    double dAdj;

                    // A negative first element is a count of columns adjusted from the start of
                    // iType2's group. Example: value 1 gives an adjustment of 0.5001 and leaves
                    // the value at 0.4999, and each column in range then loses 0.5001, so iType2
                    // ends at -0.0002 if it lies in the range.
                    if (iType1 < 0)
                    {
                        // Type 1: Zeroing out of one variable covariate group
                        if (adConstrainedUtilities[iType2] > 0)
                        {
                            // Adjust to zero and apply half to everything in group
                            bValueChanged = true;
                            dAdj = adConstrainedUtilities[iType2] / 2 + type1VsMaxMinAdj;
                            adConstrainedUtilities[iType2] = adConstrainedUtilities[iType2] / 2 - type1VsMaxMinAdj;

                            iFirstInGroup = lstFirstColumnInGroup[iType2];

                            for (int i = iFirstInGroup; i < iFirstInGroup + Math.Abs(iType1); i++)
                            {
                                adConstrainedUtilities[i] -= dAdj;
                            }
                        }
                    }
                    else
                        if (iType2 == int.MaxValue)
                        {
                            // Type 3a: Make sure Type 1 is lower than all others
                            if (adConstrainedUtilities[iType1] < 0)
                            {
                                bValueChanged = true;
                                adConstrainedUtilities[iType1] = 0;
                            }
                        }
                        else
                            if (iType2 == int.MinValue)
                            {
                                // Type 3b: Make sure Type 1 is higher than all others
                                if (adConstrainedUtilities[iType1] > 0)
                                {
                                    bValueChanged = true;
                                    adConstrainedUtilities[iType1] = 0;
                                }
                            }
                            else
                                if (iType2 < 0)
                                {
                                    // Type 4: Force all in Type 1 to zero
                                    if (adConstrainedUtilities[iType1] < 0)
                                    {
                                        // Adjust to zero and apply half to everything in group
                                        bValueChanged = true;
                                        dAdj = adConstrainedUtilities[iType1] / 2 - type1VsMaxMinAdj;
                                        adConstrainedUtilities[iType1] = adConstrainedUtilities[iType1] / 2 + type1VsMaxMinAdj;

                                        iFirstInGroup = lstFirstColumnInGroup[iType1];

                                        for (int i = iFirstInGroup; i < iFirstInGroup + Math.Abs(iType2); i++)
                                        {
                                            adConstrainedUtilities[i] -= dAdj;
                                        }
                                    }
                                }
                                else
                                {
                                    // Normal change with two alternatives...do here for speed
                                    if (adConstrainedUtilities[iType1] < adConstrainedUtilities[iType2])
                                    {
                                        bValueChanged = true;

                                        double dTemp = (adConstrainedUtilities[iType1] + adConstrainedUtilities[iType2]) / 2;
                                        adConstrainedUtilities[iType1] = dTemp + type1VsMaxMinAdj;
                                        adConstrainedUtilities[iType2] = dTemp - type1VsMaxMinAdj;
                                    }
                                }
                }

                // Determine whether all constraints are satisfied
                if (!bValueChanged)
                {
                    break;  // get out of constraint loop
                }
            }

            // The counter reaches the limit only when no pass broke out of the loop.
            if (iIterationThisConstraint == iMaxIterationsOfConstraints)
            {
                throw new Exception("The constraints could not be satisfied.  Please try fewer constraints.");
            }
        }

        /// <summary>
        /// Maps each variable index to the first index of its group: groups [3, 1, 2] give [0, 0,
        /// 0, 3, 4, 4]. It appends, so it expects an empty list.
        /// </summary>
        private void ComputeFirstColumnInGroup()
        {
            int iFirstColumn = 0;

            foreach (int iColumnsInCategory in Provider.VariableGroups)
            {
                for (int i = 0; i < iColumnsInCategory; i++)
                {
                    lstFirstColumnInGroup.Add(iFirstColumn);
                }

                iFirstColumn += iColumnsInCategory;
            }
        }

        /// <summary>
        /// For each respondent and variable, computes t as the mean over the standard deviation of
        /// that respondent's retained betas and counts how often its absolute value exceeds 1.96.
        /// Returns the fraction of respondents per variable. Means and second moments come from
        /// saved draws or from CumulativeBetas.GetAverage.
        /// </summary>
        private double[] ComputeCaseTRatios(IHBProgress progress)
        {
            // Compute t-ratios and report summary information and estimates of parameters
            double dR2 = 0;
            double[] adRatios = new double[Provider.VariableCount];
            double[] adMean = new double[Provider.VariableCount];
            double[] adVariance = new double[Provider.VariableCount];

            for (int i = 0; i < Provider.RespondentCount; i++)
            {
                if (progress != null)
                {
                    progress.SetStatusMessage(string.Format("Calculating t-ratios ({0}/{1})...", i + 1, Provider.RespondentCount), (i + 1.0) / Provider.RespondentCount);
                }

                // Compute mean and variance of betas
                if (Provider.SaveRandomDraws)
                {
                    adMean.InitializeZero();
                    adVariance.InitializeZero();

                    double[] adBeta = new double[Provider.VariableCount];

                    for (int j = 0; j < Provider.SavedDrawCount; j++)
                    {
                        CumulativeDraws.Get(i, j, ref dR2, ref adBeta);

                        for (int k = 0; k < Provider.VariableCount; k++)
                        {
                            adMean[k] += adBeta[k];
                            // Second moment; the variance below is the second moment minus the
                            // squared mean.
                            adVariance[k] += adBeta[k] * adBeta[k];
                        }
                    }

                    for (int j = 0; j < Provider.VariableCount; j++)
                    {
                        adMean[j] /= Provider.SavedDrawCount;
                        adVariance[j] /= Provider.SavedDrawCount;
                    }
                }
                else
                {
                    CumulativeBetas.GetAverage(i, ref dR2, ref adMean, ref adVariance);
                }

                // Compute t-ratio
                for (int j = 0; j < Provider.VariableCount; j++)
                {
                    // Example: mean 2 and second moment 5 give variance 1, standard deviation 1
                    // and t = 2, which is counted.
                    double dStdDev = adVariance[j] - adMean[j] * adMean[j];

                    if (dStdDev > 0)
                    {
                        dStdDev = Math.Sqrt(dStdDev);
                    }

                    if (Math.Abs(adMean[j] / dStdDev) > 1.96)
                    {
                        adRatios[j]++;
                    }
                }
            }

            for (int i = 0; i < Provider.VariableCount; i++)
            {
                adRatios[i] /= Provider.RespondentCount;
            }

            return adRatios;
        }

        /// <summary>
        /// Writes one row per respondent per saved draw with the constrained betas, draws numbered
        /// from 1. It reads CumulativeDraws, so it applies only when SaveRandomDraws is set.
        /// </summary>
        private void WriteDrawFile(string strFile, IHBProgress progress)
        {
            using (StreamWriter writerDRA = new StreamWriter(strFile, false, Encoding.UTF8))
            {
                // The headers
                List<string> header = new List<string>();

                header.AddRange(new string[] { "Case", "Draw", "R-Squared" });
                header.AddRange(Provider.VariableLabels);

                writerDRA.WriteLine(CSVFile.FormatLine(header, locale, true));

                double dR2 = 0;
                double[] adBeta = new double[Provider.VariableCount];

                for (int i = 0; i < Provider.RespondentCount; i++)
                {
                    if (progress != null)
                    {
                        progress.SetStatusMessage(string.Format("Writing case ({0}/{1})...", i + 1, Provider.RespondentCount), (i + 1.0) / Provider.RespondentCount);
                    }

                    // Output all draws for this respondent
                    for (int k = 0; k < Provider.SavedDrawCount; k++)
                    {
                        CumulativeDraws.Get(i, k, ref dR2, ref adBeta);

                        List<string> row = new List<string>();
                        row.AddRange(new string[] { Provider.GetRespondentID(i), (k + 1).ToString(), dR2.ToString(locale) });
                        row.AddRange(adBeta.Select(b => b.ToString(locale)));

                        writerDRA.WriteLine(CSVFile.FormatLine(row, locale, true));
                    }
                }
            }
        }

        /// <summary>
        /// Writes one row per respondent: the average R-squared and betas over the saved draws, or
        /// the averages kept by CumulativeBetas.
        /// </summary>
        private void WritePointEstimatesFile(string strFile, IHBProgress progress)
        {
            using (StreamWriter writerCSV = new StreamWriter(strFile, false, Encoding.UTF8))
            {
                // The headers
                List<string> header = new List<string>();

                header.AddRange(new string[] { "Case", "R-Squared" });
                header.AddRange(Provider.VariableLabels);

                writerCSV.WriteLine(CSVFile.FormatLine(header, locale, true));

                if (Provider.SaveRandomDraws)
                {
                    double[] adSumEstimates = new double[Provider.VariableCount];
                    double[] adBeta = new double[Provider.VariableCount];

                    for (int i = 0; i < Provider.RespondentCount; i++)
                    {
                        if (progress != null)
                        {
                            progress.SetStatusMessage(string.Format("Writing case ({0}/{1})...", i + 1, Provider.RespondentCount), (i + 1.0) / Provider.RespondentCount);
                        }

                        double dSumR2 = 0;
                        adSumEstimates.InitializeZero();

                        for (int j = 0; j < Provider.SavedDrawCount; j++)
                        {
                            double dR2 = 0;

                            CumulativeDraws.Get(i, j, ref dR2, ref adBeta);

                            dSumR2 += dR2;

                            for (int k = 0; k < Provider.VariableCount; k++)
                            {
                                adSumEstimates[k] += adBeta[k];
                            }
                        }

                        List<string> row = new List<string>();
                        row.AddRange(new string[] { Provider.GetRespondentID(i), (dSumR2 / Provider.SavedDrawCount).ToString(locale) });
                        row.AddRange(adSumEstimates.Select(e => (e / Provider.SavedDrawCount).ToString(locale)));

                        writerCSV.WriteLine(CSVFile.FormatLine(row, locale, true));
                    }
                }
                else
                {
                    double dR2 = 0;
                    double[] adBeta = new double[Provider.VariableCount];
                    double[] adSecondMoment = new double[Provider.VariableCount];   // ignored

                    for (int i = 0; i < Provider.RespondentCount; i++)
                    {
                        if (progress != null)
                        {
                            progress.SetStatusMessage(string.Format("Writing case ({0}/{1})...", i + 1, Provider.RespondentCount), (i + 1.0) / Provider.RespondentCount);
                        }

                        CumulativeBetas.GetAverage(i, ref dR2, ref adBeta, ref adSecondMoment);

                        List<string> row = new List<string>();
                        row.AddRange(new string[] { Provider.GetRespondentID(i), dR2.ToString(locale) });
                        row.AddRange(adBeta.Select(b => b.ToString(locale)));

                        writerCSV.WriteLine(CSVFile.FormatLine(row, locale, true));
                    }
                }
            }
        }

        /// <summary>
        /// Called only in averaging mode. GetAverage's fourth output is used as each variable's
        /// second moment and turned into a standard deviation by subtracting the squared mean and
        /// taking the square root when positive.
        /// </summary>
        private void WriteStandardDeviationsFile(string strFile, IHBProgress progress)
        {
            using (StreamWriter writerSTD = new StreamWriter(strFile, false, Encoding.UTF8))
            {
                // The headers
                List<string> header = new List<string>();

                header.Add("Case");
                header.AddRange(Provider.VariableLabels);

                writerSTD.WriteLine(CSVFile.FormatLine(header, locale, true));

                double dR2 = 0;
                double[] adMeanBeta = new double[Provider.VariableCount];
                double[] adStandardDeviations = new double[Provider.VariableCount];

                for (int i = 0; i < Provider.RespondentCount; i++)
                {
                    if (progress != null)
                    {
                        progress.SetStatusMessage(string.Format("Writing case ({0}/{1})...", i + 1, Provider.RespondentCount), (i + 1.0) / Provider.RespondentCount);
                    }

                    CumulativeBetas.GetAverage(i, ref dR2, ref adMeanBeta, ref adStandardDeviations);

                    for (int j = 0; j < Provider.VariableCount; j++)
                    {
                        adStandardDeviations[j] -= adMeanBeta[j] * adMeanBeta[j];

                        if (adStandardDeviations[j] > 0)
                        {
                            adStandardDeviations[j] = Math.Sqrt(adStandardDeviations[j]);
                        }
                    }

                    List<string> row = new List<string>();
                    row.Add(Provider.GetRespondentID(i));
                    row.AddRange(adStandardDeviations.Select(b => b.ToString(locale)));

                    writerSTD.WriteLine(CSVFile.FormatLine(row, locale, true));
                }
            }
        }

        /// <summary>
        /// One generator serves every random draw; Estimate seeds it before Initialize wraps it in
        /// MultivariateNormals.
        /// </summary>
        private MTRandomGenerator rand = new MTRandomGenerator();
        /// <summary>
        /// Every number written to the output files is formatted with the invariant culture and its
        /// list separator.
        /// </summary>
        private CultureInfo locale = CultureInfo.InvariantCulture;
        /// <summary>
        /// Built on the first constrained call and kept for the life of the instance.
        /// </summary>
        private List<int> lstFirstColumnInGroup = new List<int>();


        /// <summary>
        /// Scratch for ComputeBetas: the proposal's Cholesky factor, the current and proposed betas
        /// with their constrained copies, the random step and the respondent's z.
        /// </summary>
        private struct ComputeBetasHelpers
        {
            public double[][] mtrxCovariances;

            public double[] adBeta;
            public double[] adNewBeta;
            public double[] adBetaDelta;
            public double[] adConstrainedBeta;
            public double[] adConstrainedNewBeta;
            public double[] adSumBeta, adSumBeta2;
            public double[] adZ;
        }

        /// <summary>
        /// Shared predictions buffer, overwritten by both ComputeCorrelation and
        /// ComputeProbability.
        /// </summary>
        private struct ComputeCorrelationHelpers
        {
            public double[] adXBeta;
        }

        private struct ComputeDensityHelpers
        {
            public double[] adTemp;
        }

        /// <summary>
        /// Scratch for ComputeLambda: adTemp first holds each residual and later each normal draw.
        /// </summary>
        private struct ComputeLambdaHelpers
        {
            public double[][] mtrxCovariances;
            public double[] adTemp;
            public double[] adZ;
        }

        /// <summary>
        /// Scratch for both theta samplers: per-respondent z and betas, the variance matrix V, the
        /// stacked sums and mean, and the drawn stacked theta.
        /// </summary>
        private struct ComputeThetaHelpers
        {
            public double[] adBetas, adZ;
            public double[][] mtrxV;
            public double[] adLambdaInvBeta, adZpLambdaInvBeta, adSumZpLambdaInvBStar, adU;
            public double[] adTheta;
        }
    }
}
