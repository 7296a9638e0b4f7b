using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Controls
{
/// <summary>
/// Interaction logic for ImageSequence.xaml
/// </summary>
public partial class ImageSequence : UserControl
{
	#region Variables

	BitmapSource[] images = new BitmapSource[] { };
	int currentIndex = 0;
	bool isReversed = false;
	int startIndex = 0;
	int endIndex = 0;
	bool isEndIndexSet = false;
	bool isWaitingForStop = false;
	int iterations = 0;
	DispatcherTimer updateImageTimer = null;

	#endregion

	#region Constructor

	public ImageSequence()
	{
		InitializeComponent();

		// Render priority keeps frame changes in step with drawing, and ticks run on the UI thread
		// so image.Source can be set directly. The default 30 ms interval gives about 33 frames
		// per second.
		updateImageTimer = new DispatcherTimer(DispatcherPriority.Render);
		updateImageTimer.Interval = TimeSpan.FromMilliseconds(30);
		updateImageTimer.Tick += new EventHandler(updateImageTimer_Tick);
	}

	#endregion

	#region Public Properties

	/// <summary>
	/// Gets or sets the Frame Rate.
	/// </summary>
	public TimeSpan FrameRate
	{
		get
		{
			return updateImageTimer.Interval;
		}
		set
		{
			updateImageTimer.Interval = value;
		}
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Loads images into the control.
	/// </summary>
	/// <param name="images">List of bitmap images</param>
	public void Load(BitmapSource[] images)
	{
		this.images = images;

		UpdateEndIndex();

		// While playing, the next tick picks the frame. When stopped, the start frame is shown at
		// once so the new images appear without waiting for Play.
		if (!updateImageTimer.IsEnabled)
		{
			currentIndex = startIndex;
			LoadCurrentIndex();
		}
	}
	
	/// <summary>
	/// Plays the animation from the start index.
	/// </summary>
	public void Play()
	{
		currentIndex = startIndex;
		iterations = 0;

		updateImageTimer.Start();
	}
	
	/// <summary>
	/// Updates the endindex if the endindex property has not been set.
	/// </summary>
	void UpdateEndIndex()
	{
		// Only derived while EndIndex has never been assigned. StartIndex 3 gives 2; StartIndex 0
		// gives -1, which becomes images.Length.
		if (!isEndIndexSet)
		{
			// End Index shouldn't equal zero or loop will not work
			endIndex = startIndex - 1;

			if (endIndex < 0)
			{
				endIndex = images.Length;
			}
		}
	}

	/// <summary>
	/// Stops the animation.
	/// </summary>
	public void Stop()
	{
		updateImageTimer.Stop();
	}

	/// <summary>
	/// Waits until the animation reaches the end, then it stops
	/// </summary>
	public void StopAtEnd()
	{
		isWaitingForStop = true;
	}

	/// <summary>
	/// Gets or sets the IsReversed property.
	/// This causes the animation to animate in reverse order.
	/// </summary>
	public bool IsReversed
	{
		get
		{
			return isReversed;
		}
		set
		{
			isReversed = value;
		}
	}

	/// <summary>
	/// Gets or sets the Start Index of the animation
	/// </summary>
	public int StartIndex
	{
		get
		{
			return startIndex;
		}
		set
		{
			startIndex = value;
		}
	}

	/// <summary>
	/// Gets or sets the End Index of the animation
	/// </summary>
	public int EndIndex
	{
		get
		{
			return endIndex;
		}
		set
		{
			endIndex = value;
			isEndIndexSet = true;
		}
	}
	#endregion

	#region Private Methods

	/// <summary>
	/// This method sets the current image to the current index.
	/// </summary>
	void LoadCurrentIndex()
	{
		// Out-of-range indexes are ignored, leaving the previous frame on screen.
		if (images != null && currentIndex < images.Length && currentIndex >= 0)
		{
			image.Source = images[currentIndex];
		}
	}

	#endregion
	
	#region Events

	/// <summary>
	/// When the timer ticks, this method will update the animation.
	/// </summary>
	void updateImageTimer_Tick(object sender, EventArgs e)
	{
		// Counts ticks since the last Completed, not the frame position. With 10 images, Completed
		// fires on ticks 10, 20, 30 and so on, or every EndIndex ticks once EndIndex is set.
		iterations++;

		if (iterations == images.Length || (iterations == endIndex && isEndIndexSet))
		{
			// Fire Complete event
			if (Completed != null)
			{
				Completed(this, EventArgs.Empty);
			}

			iterations = 0;

			// The index is incremented or decremented below, so the first frame shown after
			// Completed is StartIndex±1.
			if(!isEndIndexSet)
				currentIndex = startIndex;
		}

		// Check to see if the animation is reversing
		if (isReversed)
		{
			currentIndex--;
		}
		else
		{
			currentIndex++;
		}

		// Check to see if the animation has reached the end
		if (currentIndex == images.Length)
		{
			// StopAtEnd is honoured on this forward wrap and on the reverse wrap below.
			currentIndex = 0;

			// Check to see if the animation has been waiting for stop
			if (isWaitingForStop)
			{
				// Stop Timer
				updateImageTimer.Stop();
				isWaitingForStop = false;
			}
		}

		// Check to see if the animation has reversed all the way
		if (currentIndex < 0)
		{
			currentIndex = images.Length - 1;

			if (isWaitingForStop)
			{
				updateImageTimer.Stop();
				isWaitingForStop = false;
			}
		}

		// Load current image
		if (images != null)
		{
			LoadCurrentIndex();
		}
	}

	// Executed when animation has completed
	public event EventHandler Completed;
	#endregion
}
}
