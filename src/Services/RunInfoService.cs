using System;
using System.ComponentModel;
using Agilent.CalTest.ModuleCommon;
using Agilent.TMDeveloper.ComponentModel;
using Agilent.TMDeveloper.ComponentModel.Utility;

namespace Agilent.CalTest.Common.Services
{
	/// <summary>
	/// Summary description for RunInfoService.
	/// </summary>
	[DesignerCategory("Code")]
	public class RunInfoService : Component, IRunInfoService
	{
		/// <summary>
		/// Current full field path within the data file.
		/// </summary>
		private string mCurrentFieldPath;
		/// <summary>
		/// Progress bar information
		/// </summary>
		private ProgressBarInfo mProgressBarInfo;
		/// <summary>
		/// Root full data file path.
		/// </summary>
		private string mRootFieldPath;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sequence"></param>
		public RunInfoService(ISequenceService sequence)
		{
			this.mProgressBarInfo = new ProgressBarInfo(sequence);

			// The internal path keeps a trailing separator. The public getters trim it off.
			this.mCurrentFieldPath = LocatorManipulator.CombineLocators(LocatorManipulator.LocatorRoot, ""); //trailing delimiter needed
			this.mRootFieldPath = this.mCurrentFieldPath;
		}

        public void InitializeProgressBarInfo()
        {
            mProgressBarInfo.CurrentProgress = 0.0;
        }

		#region IRunInfoService Members

		public void AccumulateTiming(string timingKind, TimeSpan timeSpan)
		{
			throw new NotSupportedException();
		}

		public string CurrentFieldPath
		{
			// remove trailing delimiter
			get
			{
				return this.mCurrentFieldPath.TrimEnd(LocatorManipulator.LocatorSeparator);
			}
			set
			{
				// A full path is kept as it is. A relative path is joined to the root. Any other
				// path keeps only its final value, placed under the root.
				if (value.StartsWith(this.RootFieldPath))
				{
					this.mCurrentFieldPath = value;
				}
				else
				{
					if (LocatorManipulator.IsRelativeLocator(value))
					{
						this.mCurrentFieldPath = LocatorManipulator.CombineLocators(this.RootFieldPath, value);
					}
					else
					{
						this.mCurrentFieldPath = LocatorManipulator.CombineLocators(this.RootFieldPath, LocatorManipulator.GetFinalValue(value));
					}
				}
			}
		}

		public void EndTiming(string timingKind)
		{
			throw new NotSupportedException();
		}

		public string Pop()
		{
			// Popping at the root does nothing, so the path can never go above the root.
			if(this.CurrentFieldPath == this.RootFieldPath)
			{
				return this.CurrentFieldPath;
			}

			string tempCurrentFieldPath = LocatorManipulator.RemoveLast(this.CurrentFieldPath);
			
			// An empty result falls back to the locator root.
			this.mCurrentFieldPath = ((tempCurrentFieldPath == String.Empty) ? (LocatorManipulator.LocatorRoot) : (tempCurrentFieldPath));
            
			// return a string without the trailing separator (keep it for internal use within property).
			return this.mCurrentFieldPath.TrimEnd(LocatorManipulator.LocatorSeparator);
		}

		public IProgressBarInfo ProgressBarInfo
		{
			get
			{
				return this.mProgressBarInfo;
			}
		}

		public void PublishTracking()
		{
			throw new NotSupportedException();
		}

		// Only use for child indexes to push [] onto current field's path without the delimiter
		public string Push(string value, bool isIndex)
		{
			// if we have a full path
			if(value.StartsWith(this.RootFieldPath))
			{
				this.mCurrentFieldPath = value;
			}
			else
			{
				if(isIndex)
				{
					// combine current field with index and no separator (index is appended)
					this.mCurrentFieldPath = LocatorManipulator.CombineIndex(this.CurrentFieldPath, value);
				}
				else
				{
					// combine current field path with new field name or slash path
					this.mCurrentFieldPath = LocatorManipulator.CombineLocators(this.CurrentFieldPath, value);
				}
			}
			
            
			// return a string wihout the trailing separator (keep it for internal use within property).
			return this.mCurrentFieldPath.TrimEnd(LocatorManipulator.LocatorSeparator);
            	
		}

		/// <summary>
		/// This joins the value unconditionally, even when it is already a full path, unlike
		/// Push(value, isIndex).
		/// </summary>
		public string Push(string value)
		{
			this.mCurrentFieldPath = LocatorManipulator.CombineLocators(this.CurrentFieldPath, value);
            
			// remember to return a string without the trailing separator (keep it for internal use within property).
			return this.mCurrentFieldPath.TrimEnd(LocatorManipulator.LocatorSeparator);
		}

		public string RootFieldPath
		{
			get
			{
				return this.mRootFieldPath.TrimEnd(LocatorManipulator.LocatorSeparator);
			}
			set
			{
				// guard against relative roots - ERR
                string currentFieldName = String.Empty;

                // The current path relative to the old root is kept and moved under the new root.
                // The + 1 skips the separator after the old root.
                if (this.CurrentFieldPath != this.RootFieldPath)
                {
                    // Get the field path excluding the root to retain relative path setting
                    // i.e. shift current field path to the right by the amount of our old root, and adjust for the "/" in current field path
                    currentFieldName = this.CurrentFieldPath.Remove(0, this.RootFieldPath.Length + 1);
                }
                // A relative root is anchored at the locator root.
                this.mRootFieldPath = LocatorManipulator.IsRelativeLocator(value) ? 
                                            LocatorManipulator.CombineLocators(LocatorManipulator.LocatorRoot, value) : 
                                            value;

                this.mCurrentFieldPath = currentFieldName != String.Empty ? 
                                            LocatorManipulator.CombineLocators(this.mRootFieldPath, currentFieldName) : 
                                            this.mRootFieldPath;
            }
		}

		public Guid RunId
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public void StartTiming(string timingKind)
		{
			throw new NotSupportedException();
		}

		public void TrackComponent(object requestor, object component)
		{
			throw new NotSupportedException();
		}

		public void TrackConnection(object requestor, object connection)
		{
			throw new NotSupportedException();
		}

		public void TrackData(object requestor, object data)
		{
			throw new NotSupportedException();
		}

		public void TrackEquipment(object requestor, object equipment)
		{
			throw new NotSupportedException();
		}

		#endregion
	}

	internal class ProgressBarInfo : Component, IProgressBarInfo
	{
        private ISequenceService mSequence;
		private double mStepSize;
		private double mCurrentProgress;

        public double CurrentProgress
        {
            get
            {
                return mCurrentProgress;
            }
            set
            {
                mCurrentProgress = value;
            }
        }

		public ProgressBarInfo(ISequenceService sequence)
		{
			this.mSequence = sequence;
			mCurrentProgress = 0.0;
			// The default step is one percent per Step call until SetIncrements is used.
			mStepSize = 1.0;
		}

		public bool AddCategory(string categoryName, int relativeValue, bool autoTimer)
		{
			throw new NotSupportedException();
		}

		public bool AddCategory(string categoryName, int relativeValue)
		{
			throw new NotSupportedException();
		}

		public void BeginAddCategory(string baseName)
		{
			throw new NotSupportedException();
		}

		public void Clear(ProgressClear clearType)
		{
			throw new NotSupportedException();
		}

		public void Complete(string categoryName)
		{
			throw new NotSupportedException();
		}

		public void EndAddCategory(string baseName)
		{
			throw new NotSupportedException();
		}

		public void SetIncrements(int absoluteSize, string statusString, bool autoTimer, int relativeSize)
		{
			// The step is relativeSize divided by absoluteSize percent. For example, 200 steps at
			// 100 gives 0.5 per step. An absoluteSize of 0 gives an infinite step size.
			mStepSize = Convert.ToDouble(relativeSize) / Convert.ToDouble(absoluteSize);
		}

		public void SetIncrements(int absoluteSize, string statusString, bool autoTimer)
		{
			this.SetIncrements(absoluteSize, statusString, autoTimer, 100);
		}

		public void SetIncrements(int absoluteSize, string statusString)
		{
			this.SetIncrements(absoluteSize, statusString, false, 100);
		}

		public void Start(string categoryName, int relativeSize)
		{
			throw new NotSupportedException();
		}

		public void Start(string categoryName)
		{
			throw new NotSupportedException();
		}

		public void Status(string statusString)
		{
			throw new NotSupportedException();
		}

		public void Step(string statusString)
		{
			Step();
		}

		public void Step()
		{
			mCurrentProgress += mStepSize;
            // The reported percentage is capped at 100, although the internal progress can go past
            // it.
            mSequence.SetPercentComplete(this, Convert.ToInt16(Math.Min(100.0, mCurrentProgress)));
		}
	}
}
