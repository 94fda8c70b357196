/*
 * Carries one condition check's result, with name, measured datum and lower and upper limits fixed
 * at construction, plus flags a caller can set afterwards: ReadyForPrompt starts from the
 * constructor argument, while RepeatCondition, RepeatTest and AbortFlag start false and change
 * only through their setters.
 */
using System;

namespace Agilent.CalTest.Common.CommonTypes
{
	/// <summary>
	/// Object Container for passing data related to Temp/Voltage/Power/Tune/etc checks.
	/// 
	/// This class is used for all, if not most of condition checks in modernized CalTest.
	/// </summary>
	public class ConditionResult
	{
		public ConditionResult(string conditionName, double datum, double lower, double upper, bool readyForPrompt)
		{
			mConditionName=conditionName;
			mDatum=datum;
			mLower=lower;
			mUpper=upper;
			mReadyForPrompt=readyForPrompt;
		}

		
		/// <summary>
		/// Name, datum and limits have getters only, so a new ConditionResult is needed to report a
		/// different reading or range.
		/// </summary>
		private string mConditionName;
		public string ConditionName
		{
			get
			{
				return mConditionName;
			}
		}
		private double mDatum;
		public double Datum
		{
			get
			{
				return mDatum;
			}
		}
		private double mLower;
		public double Lower
		{
			get
			{
				return mLower;
			}
		}
		private double mUpper;
		public double Upper
		{
			get
			{
				return mUpper;
			}
		}
		private bool mReadyForPrompt;
		public bool ReadyForPrompt
		{
			get
			{
				return mReadyForPrompt;
			}
			set
			{
				mReadyForPrompt=value;
			}
		}
		private bool mRepeatCondition = false;
		public bool RepeatCondition
		{
			get
			{
				return mRepeatCondition;
			}
			set
			{
				mRepeatCondition = value;
			}
		}
		private bool mRepeatTest = false;
		public bool RepeatTest
		{
			get 
			{
				return mRepeatTest;
			}
			set
			{
				mRepeatTest = value;
			}
		}

		private bool mAbortFlag = false;
		public bool AbortFlag
		{
			get
			{
				return mAbortFlag;
			}
			set
			{
				mAbortFlag = value;
			}
		}
	}
}
