/*
 * Base for this project's scanner controls; it exposes the inherited scanner cast to
 * AdvanceScanner, or null for other types.
 */
using AdvanceEngine;
using PluggableScannerBaseUI;

namespace AdvanceUI
{
	public class AdvanceScannerCtrl : ScannerCtrl
	{
		protected AdvanceScanner advanceScanner
		{
			get { return scanner as AdvanceScanner; }
		}

		// ReSharper disable once UnusedMember.Local
		private AdvanceScannerCtrl()
		{ }

		public AdvanceScannerCtrl(string scannerID)
			: base(scannerID)
		{ }
	}
}
