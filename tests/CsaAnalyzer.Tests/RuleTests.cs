/*
 * Checks the numbers the analyzer rests on. CsaDataMatrix turns a known mix of sines in an
 * EegBuffer into a power spectrum. FeedData accepts scans only while running and fills the
 * spectrum buffer one whole epoch at a time.
 */
using System;
using System.Threading;
using EegAnalyzersB;
using FenreLin.BData;
using NUnit.Framework;

namespace CsaAnalyzer.Tests
{
	/// <summary>
	/// The rules that the analyzer rests on: the spectrum, what FeedData takes and what the spectrum
	/// buffer holds.
	/// </summary>
	[TestFixture, Apartment(ApartmentState.STA)]
	public class RuleTests
	{
		[Test]
		public void SpectrumGivesHalfTheSquaredAmplitudeOnTheBinAndRemovesTheMean([Values(true, false)] bool removeAverage)
		{
			// 3 s at 100 Hz, so N = 300: 40 uV at 4 Hz and 10 uV at 11 Hz over an offset of 50 uV.
			ExamTechInfo exam = new ExamTechInfo("<ExamTechInfo SampleRate='100' StartTime='2026-01-01T08:00:00'>"
				+ "<Channel Name='Cz' Color='Red'/></ExamTechInfo>");
			EegBuffer buffer = new EegBuffer(exam, 3);
			float[] data = new float[400];
			for (int n = 0; n < data.Length; n++)
				data[n] = (float)(50 + 40 * Math.Sin(2 * Math.PI * 4 * n / 100) + 10 * Math.Cos(2 * Math.PI * 11 * n / 100));
			buffer.AddData(data, data.Length);
			// Reading the checks, a 3 s window gives bins of 1/3 Hz, and an upper frequency of 15
			// Hz gives 15 * 3 + 1 = 46 bins.
			CsaDataMatrix matrix = new CsaDataMatrix(buffer, exam, 0, 3, 15, removeAverage);
			Assert.That(matrix.FreqSteps[0], Is.EqualTo(1.0 / 3).Within(1e-12));

			matrix.ExtractNextDataAverage();
			matrix.CalculatePowerSpectrum(false);
			float[] spectrum = matrix.PowerSpectrum[0];
			Assert.That(spectrum.Length, Is.EqualTo(46));
			// Bin 12 is 4 Hz with 40² / 2 = 800, and bin 33 is 11 Hz with 10² / 2 = 50. Bin 20,
			// 6.67 Hz, has no component. The 50 uV offset shows as 5000 on bin 0 unless the mean
			// is removed.
			Assert.That(spectrum[12], Is.EqualTo(800).Within(0.5));
			Assert.That(spectrum[33], Is.EqualTo(50).Within(0.1));
			Assert.That(spectrum[20], Is.EqualTo(0).Within(0.01));
			Assert.That(spectrum[0], removeAverage ? Is.EqualTo(0).Within(0.01) : Is.EqualTo(5000).Within(5));
			// 400 samples at 100 Hz are 4 s; one 3 s window read leaves 1 s not yet reviewed.
			Assert.That(buffer.GetNonReviewedDataAmountSec(), Is.EqualTo(1).Within(1e-9));
		}

		[Test]
		public void FeedDataTakesOnlyWholeScansWhileRunning()
		{
			using (TestClient client = new TestClient())
			{
				// Before play starts, FeedData returns 0 and the current scan stays at MAXSCAN.
				Assert.That(client.Feed(10), Is.EqualTo(0));
				Assert.That(client.Analyzer.CurrentScan, Is.EqualTo(EegAnalyzer.MAXSCAN));

				client.Analyzer.StartPlayClick();
				Assert.That(client.Analyzer.FeedData(3, new float[3], 0, 0), Is.EqualTo(0));
				// 255 scans are accepted but make no spectrum; the 256th completes the first
				// epoch. Only index -1 then holds a spectrum, and 0 returns null.
				Assert.That(client.Feed(2 * TestClient.Rate - 1), Is.EqualTo(1));
				Assert.That(client.Analyzer.CurrentScan, Is.EqualTo(2 * TestClient.Rate - 1));
				Assert.That(client.Analyzer.CsaCalculatedCount, Is.EqualTo(0));
				Assert.That(client.Channel(0).GetPowerSpectrum(-1), Is.Null);
				client.Feed(1);
				Assert.That(client.Analyzer.CsaCalculatedCount, Is.EqualTo(1));
				Assert.That(client.Channel(0).GetPowerSpectrum(-1), Is.Not.Null);
				Assert.That(client.Channel(0).GetPowerSpectrum(-2), Is.Null);
				Assert.That(client.Channel(0).GetPowerSpectrum(0), Is.Null);
			}
		}
	}
}
