/*
 * Draws a vertical track with one or two triangular thumbs and lets the user move them with the
 * mouse or through the TPos1/TPos2 properties. A thumb position is a pixel offset from 0 to Height
 * minus ThumbWidth minus 1, and most methods recompute that limit from the current size before
 * using it. When UsePair and NearStop are both on, setters, painting and mouse handling shift one
 * or both thumbs so the second stays at least NearRange past the first. Position changes reach
 * subscribers through FirePosition. They are sent either at once or, with TChange on, from a timer
 * that ticks once the mouse rests and again on mouse release.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace GarroTix.Controls {
	public class VTSlide:Control {
		/// <summary>
		/// Carries the reported position; FirePosition builds a new instance for each call.
		/// </summary>
		public class SlideEventArgs:EventArgs {
			private int _newPos;

			public SlideEventArgs() { this._newPos=0; }

			public int NewPos {
				get { return this._newPos; }
				set { this._newPos=value; }
			}
		}


		/// <summary>
		/// Handlers receive only the event args, with no sender.
		/// </summary>
		[ Description("NewPos contains the new thumb position.") ]
		public delegate void SlideEventDelegate(SlideEventArgs e);

		/// <summary>
		/// Created on each mouse press when TChange is on, and disposed on release, when TChange is
		/// turned off, and in Dispose.
		/// </summary>
		private System.Windows.Forms.Timer _stopTimer;
		private bool _delayedChange;
		private int _timerInterval;
		private bool _tickSame;
		private bool _endTick;
		private bool _middleTick;
		private bool _quarterTick;
		private int _tickSize;
		private bool _leftSide;
		private int _pos1;
		private int _pos2;
		private bool _nearStop;
		private int _nearRange;
		private int _thumbWidth;
		private int _lineHeight;
		private bool _usePair;
		private Color _lineColor;
		private Color _thumbLineColor;
		private Color _thumb1Color;
		private Color _thumb2Color;
		/// <summary>
		/// Thumb that was last dragged (1 or 2); OnMouseDown uses it to choose between two thumbs
		/// stacked on the same position.
		/// </summary>
		private int _lastDrag;
		/// <summary>
		/// Cached track length, Height minus ThumbWidth; most methods reassign it before use
		/// because the control can be resized at any time.
		/// </summary>
		private int _positions;
		/// <summary>
		/// Off-screen image that the whole control is drawn into before it is copied to the screen;
		/// it is reallocated when the size changes.
		/// </summary>
		private Bitmap _buffer;
		/// <summary>
		/// 0 while no thumb is being dragged, otherwise 1 or 2; a nonzero value blocks the
		/// TPos1/TPos2 setters and makes FirePosition skip unchanged values.
		/// </summary>
		private int _dragThumb;
		/// <summary>
		/// Last position reported for each thumb; FirePosition compares against these during a drag
		/// to suppress repeated events.
		/// </summary>
		private int _lastPos1;
		private int _lastPos2;

		/// <summary>
		/// Set in Dispose so that a later OnPaint draws nothing.
		/// </summary>
		private bool _disposed;

		/// <summary>
		/// Multicast handler lists behind the two events, updated without locks by the add/remove
		/// accessors.
		/// </summary>
		private SlideEventDelegate _position1Handlers;
		private SlideEventDelegate _position2Handlers;

		public VTSlide():base() {
			this.DoubleBuffered=true;
			this.ResizeRedraw=true;

			this._stopTimer=null;
			this._buffer=null;

			// TPos2 goes through SetPos2, which does nothing here because the value equals the
			// field's default of 0.
			this._thumbWidth=12; this._pos1=0; this.TPos2=0;
			this._endTick=false; this._middleTick=false; this._quarterTick=false;
			this._tickSize=25; this._leftSide=true;
			this._nearStop=false; this._tickSame=false; this._delayedChange=false;
			this._timerInterval=500; this._lastDrag=0;
			this._nearRange=0;
			this._lineHeight=1;
			this._usePair=false;

			this._lineColor=Color.FromArgb(0, 0, 0);
			this._thumbLineColor=this._lineColor;
			this._thumb1Color=this._lineColor;
			this._thumb2Color=Color.FromKnownColor(KnownColor.ButtonFace);

			// Equals Height minus ThumbWidth once Height is set to 100 below, so 88.
			this._positions=100-this._thumbWidth;

			this._dragThumb=0;

			this.BackColor=Color.FromKnownColor(KnownColor.ButtonFace);
			this.ForeColor=Color.FromKnownColor(KnownColor.WindowText);

			this.Width=20;
			this.Height=100;

			this._disposed=false;
		}

		/// <summary>
		/// Reports whether thumb 1 may move to position without moving it; the current position
		/// always counts as allowed. With a pair and NearStop, the position plus NearRange must not
		/// pass the second thumb: pos2 40 and NearRange 5 allow 35 but not 36.
		/// </summary>
		public bool Pos1Allowed(int position) {
			this._positions=this.Height-this._thumbWidth;
			bool _result=true;

			if(position==this._pos1) return(_result);

			if(position<0 || position>=this._positions) _result=false;
			else if(this._usePair && this._nearStop) {
				_result=position+this._nearRange<=this._pos2;
			}

			return(_result);
		}

		/// <summary>
		/// Mirror of Pos1Allowed for the second thumb: with a pair and NearStop, the first thumb
		/// plus NearRange must not pass position, so pos1 10 and NearRange 5 allow 15 and up.
		/// </summary>
		public bool Pos2Allowed(int position) {
			this._positions=this.Height-this._thumbWidth;
			bool _result=true;

			if(position==this._pos2) return(_result);

			if(position<0 || position>=this._positions) _result=false;
			else if(this._usePair && this._nearStop) {
				_result=this._pos1+this._nearRange<=position;
			}

			return(_result);
		}

		/// <summary>
		/// Maps a pixel position 0..Positions-1 linearly onto 0..maxVal. With Height 100 and
		/// ThumbWidth 12 there are 88 positions and the range is 87; for maxVal 1000, position 43
		/// gives 1000/87*43 = 494.25, rounded to 494, and position 87 gives 1000. Results are
		/// clamped to 0..maxVal.
		/// </summary>
		public int GetScaledPosition(int position, int maxVal) {
			this._positions=this.Height-this._thumbWidth;
			double _range=this._positions-1;
			// maxVal is promoted to double here, so the division keeps its fraction.
			double _scale=maxVal/_range;
			int _result=(int)Math.Round(_scale*position, 0);

			if(_result<0) _result=0;
			if(_result>maxVal) _result=maxVal;

			return(_result);
		}

		/// <summary>
		/// Inverse of GetScaledPosition: in the example there, 87*494/1000 = 42.98 rounds back to
		/// 43. The result is clamped into the pixel range 0..Positions-1.
		/// </summary>
		public int GetUnscaledPosition(int position, int maxVal) {
			this._positions=this.Height-this._thumbWidth;
			double _range=this._positions-1;
			double _product=_range*position;
			int _result=(int)Math.Round(_product/maxVal,0);

			if(_result<0) _result=0;
			if(_result>=this._positions) _result=this._positions-1;

			return(_result);
		}

		[ Description("Called when the primary thumb position changes.") ]
		public event SlideEventDelegate OnPosition1 {
			// Combines on a snapshot and publishes it with CompareExchange; if another thread
			// changed the field in between, the loop retries with the newer list so no handler is
			// lost.
			add {
				SlideEventDelegate _prev;
				SlideEventDelegate _current = _position1Handlers;
				do { 
					_prev = _current;
					SlideEventDelegate _next = 
							(SlideEventDelegate)Delegate.Combine(_prev, value);
					_current = Interlocked.CompareExchange(ref _position1Handlers, _next, _prev);
				} while(_current != _prev);
			}
			remove {
				SlideEventDelegate _prev;
				SlideEventDelegate _current = _position1Handlers;
				do { 
					_prev = _current;
					SlideEventDelegate _next = 
							(SlideEventDelegate)Delegate.Remove(_prev, value);
					_current = Interlocked.CompareExchange(ref _position1Handlers, _next, _prev);
				} while(_current != _prev);
			}
		}

		/// <summary>
		/// Same lock-free add/remove pattern, for the second thumb's handler list.
		/// </summary>
		[ Description("Called when the secondary thumb position changes.") ]
		public event SlideEventDelegate OnPosition2 {
			add {
				SlideEventDelegate _prev;
				SlideEventDelegate _current = _position2Handlers;
				do { 
					_prev = _current;
					SlideEventDelegate _next = 
							(SlideEventDelegate)Delegate.Combine(_prev, value);
					_current = Interlocked.CompareExchange(ref _position2Handlers, _next, _prev);
				} while(_current != _prev);
			}
			remove {
				SlideEventDelegate _prev;
				SlideEventDelegate _current = _position2Handlers;
				do { 
					_prev = _current;
					SlideEventDelegate _next = 
							(SlideEventDelegate)Delegate.Remove(_prev, value);
					_current = Interlocked.CompareExchange(ref _position2Handlers, _next, _prev);
				} while(_current != _prev);
			}
		}

		[Description("Maximum number of positions to scroll the slider thumbs.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public int Positions {
			get { return this.Height-this._thumbWidth; }
			set {
				// Values below 8 are ignored; otherwise Height is changed so that Height minus
				// ThumbWidth equals value.
				if(value<8) return;
				this.Height=value+this._thumbWidth; this.Invalidate();
			}
		}

		[Description("Color of drawn marker lines.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public Color LineColor {
			get { return this._lineColor; }
			set {
				if(this._lineColor!=value) { this._lineColor = value; this.Invalidate(); }
			}
		}

		[Description("Thumb outline color.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public Color TLColor {
			get { return this._thumbLineColor; }
			set {
				if(this._thumbLineColor!=value) { this._thumbLineColor = value; this.Invalidate(); }
			}
		}

		[Description("Fill color - left thumb.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public Color TF1Color {
			get { return this._thumb1Color; }
			set {
				if(this._thumb1Color!=value) { this._thumb1Color = value; this.Invalidate(); }
			}
		}

		[Description("Fill color - right thumb.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public Color TF2Color {
			get { return this._thumb2Color; }
			set {
				if(this._thumb2Color!=value) { this._thumb2Color = value; this.Invalidate(); }
			}
		}

		[Description("Current position of left thumb.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public int TPos1 {
			get { return this._pos1; }
			set { this.SetPos1(value); }
		}

		[Description("Current position of right thumb.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public int TPos2 {
			get { return this._pos2; }
			set { this.SetPos2(value); }
		}

		[Description("Height of the rule line, 0 = no rule line.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public int LineHeight {
			get { return this._lineHeight; }
			set {
				// The rule is drawn as this many 1-pixel vertical lines, so the value is limited
				// to 0..Width/2.
				if(value!=this._lineHeight && value<=this.Width/2 && value>=0) {
					this._lineHeight = value;
					this.Invalidate();
				}
			}
		}

		[Description("Crossover range (i.e. 5 = slider thumbs can't get within 5 pixels of each other).")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public int NearRange {
			get { return this._nearRange; }
			set {
				this._positions=this.Height-this._thumbWidth;
				// Accepted only from 0 to Positions-2. If NearStop and UsePair are on and the
				// thumbs are now too close, the first thumb moves to pos2 minus value. If that
				// falls below 0, the first sits at 0 and the second at value. Example: pos2 3 and
				// value 10 give -7, so pos1 becomes 0 and pos2 becomes 10, and thumb 2 then thumb
				// 1 are reported.
				if(value!=this._nearRange && value>=0 && value<this._positions-1) {
					this._nearRange = value;
					if(this._nearStop && this._usePair && this._pos2-this._pos1<this._nearRange) {
						this._pos1 = this._pos2-this._nearRange;
						if(this._pos1<0) { this._pos1 = 0; this._pos2 = this._nearRange; this.FirePosition(2); }
						this.FirePosition(1);
					}
					this.Invalidate();
				}
			}
		}

		[Description("Width of thumb's triangle base edge.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public int ThumbWidth {
			get { return this._thumbWidth; }
			set {
				// Accepts 5 and up, but only while value is at most half of the remaining height.
				// With Height 100, 33 passes ((100-33)/2 = 33) and 34 fails (66/2 = 33).
				if(this._thumbWidth!=value && value<=(this.Height-value)/2 && value>=5) { this._thumbWidth = value; this.Invalidate(); }
			}
		}

		[Description("Timer for mouse movement stop event trigger.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public int TInterval {
			get { return this._timerInterval; }
			set {
				// Milliseconds; values below 50 are ignored. A running timer picks up the new
				// value on the next mouse move or press.
				if(value!=this._timerInterval && value>=50) this._timerInterval = value;
			}
		}

		[Description("Tick mark size, from 0 to 50% of the control size.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public int TickSize {
			get { return this._tickSize; }
			set {
				// Percentage of Width, used in OnPaint for tick length and, with ticks on the
				// opposite side, for how far the rule and thumbs are shifted in.
				if(this._tickSize!=value) { this._tickSize = value; this.Invalidate(); }
			}
		}

		[Description("True = enable delayed position change events.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public bool TChange {
			get { return this._delayedChange; }
			set {
				if(value!=this._delayedChange) {
					this._delayedChange = value;
					// Turning the mode off discards any running timer, so it stops ticking.
					if(this._stopTimer!=null && !this._delayedChange) {
						this._stopTimer.Enabled=false;
						this._stopTimer.Dispose();
						this._stopTimer=null;
					}
				}
			}
		}

		[Description("True = tick marks are the same side as the thumbs.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public bool TickSame {
			get { return this._tickSame; }
			set {
				if(this._tickSame!=value) { this._tickSame = value; this.Invalidate(); }
			}
		}

		[Description("True = draw end line tick marks.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public bool ETick {
			get { return this._endTick; }
			set {
				if(this._endTick!=value) { this._endTick = value; this.Invalidate(); }
			}
		}

		[Description("True = draw middle line tick marks.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public bool MTick {
			get { return this._middleTick; }
			set {
				if(this._middleTick!=value) { this._middleTick = value; this.Invalidate(); }
			}
		}

		[Description("True = draw quarter line tick marks.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public bool QTick {
			get { return this._quarterTick; }
			set {
				if(this._quarterTick!=value) { this._quarterTick = value; this.Invalidate(); }
			}
		}

		[Description("True = use left + right thumbs, false = use one thumb.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public bool UsePair {
			get { return this._usePair; }
			set {
				if(value!=this._usePair) {
					this._usePair = value;
					// Turning pairs on reapplies the NearRange gap in the same way as the
					// NearRange setter.
					if(this._nearStop && this._usePair && this._pos2-this._pos1<this._nearRange) {
						this._pos1 = this._pos2-this._nearRange;
						if(this._pos1<0) { this._pos1 = 0; this._pos2 = this._nearRange; this.FirePosition(2); }
						this.FirePosition(1);
					}
					this.Invalidate();
				}
			}
		}

		[Description("True = enable crossover range blocking.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public bool NearStop {
			get { return this._nearStop; }
			set {
				if(value!=this._nearStop) {
					this._nearStop = value;
					// Separation is re-applied when the flag turns on while a pair is used.
					if(this._nearStop && this._usePair && this._pos2-this._pos1<this._nearRange) {
						this._pos1 = this._pos2-this._nearRange;
						if(this._pos1<0) { this._pos1 = 0; this._pos2 = this._nearRange; this.FirePosition(2); }
						this.FirePosition(1);
					}
					this.Invalidate();
				}
			}
		}

		[Description("True = place slider line on the left edge.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public bool LeftSide {
			get { return this._leftSide; }
			set {
				if(this._leftSide!=value) { this._leftSide = value; this.Invalidate(); }
			}
		}

		/// <summary>
		/// Releases the timer and the off-screen image; the flag keeps OnPaint from drawing
		/// afterwards.
		/// </summary>
		protected override void Dispose(bool disposing) {
			this._disposed=true;
			if(this._stopTimer!=null) {
				this._stopTimer.Enabled=false;
				this._stopTimer.Dispose();
				this._stopTimer=null;
			}
			if(this._buffer!=null) {
				this._buffer.Dispose();
				this._buffer=null;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// With a Windows Forms timer this runs on the UI thread, once per interval while enabled.
		/// During a drag, FirePosition reports only thumbs that moved since the last report, so
		/// repeated ticks while the mouse rests add no events. Thumb 2 is reported before thumb 1.
		/// </summary>
		private void OnStopTimerTick(object sender, EventArgs e) {
			if(this._delayedChange) {
				if(this._usePair) { this.FirePosition(2); }
				this.FirePosition(1);
			}
		}

		/// <summary>
		/// Thumb 1 or 2 selects which handlers run; any other value does nothing. During a drag an
		/// unchanged position is not reported again; otherwise handlers always run. The last
		/// reported value is stored only when handlers exist.
		/// </summary>
		private void FirePosition(int thumb) {
			SlideEventArgs _args=new SlideEventArgs();

			if(thumb==1 && this._position1Handlers!=null) {
				_args.NewPos=this._pos1;
				if(this._dragThumb!=0) {
					if(this._pos1!=this._lastPos1) this._position1Handlers(_args);
				} else { this._position1Handlers(_args); }
				this._lastPos1=this._pos1;
			} else if(thumb==2 && this._position2Handlers!=null) {
				_args.NewPos=this._pos2;
				if(this._dragThumb!=0) {
					if(this._pos2!=this._lastPos2) this._position2Handlers(_args);
				} else { this._position2Handlers(_args); }
				this._lastPos2=this._pos2;
			}
		}

		/// <summary>
		/// Ignored during a drag and when position equals the current value. The value is clamped
		/// to 0..Positions-1, and the equality check is repeated because clamping can land on the
		/// current position.
		/// </summary>
		private void SetPos1(int position) {
			if(position!=this._pos1 && this._dragThumb==0) {
				if(position<0) position=0;
				this._positions=this.Height-this._thumbWidth;
				if(position>=this._positions) position=this._positions-1;
				if(!this._usePair || !this._nearStop) {
					if(position!=this._pos1) {
						this._pos1 = position; this.FirePosition(1); this.Invalidate();
					}
				} else {
					// Too close to the second thumb, so the first is placed NearRange above it.
					// Example: pos2 4 and NearRange 10 give -6, so both are reset to pos1 0 and
					// pos2 10, and both events fire.
					if(this._pos2-position<this._nearRange) {
						position = this._pos2-this._nearRange;
						if(position<0) {
							this._pos1=0; this.FirePosition(1); this._pos2=this._nearRange; this.FirePosition(2); this.Invalidate();
							return;
						}
					}
					if(position!=this._pos1) {
						this._pos1 = position; this.FirePosition(1); this.Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Mirror of SetPos1; a second thumb that is too close is placed NearRange below the first.
		/// </summary>
		private void SetPos2(int position) {
			if(position!=this._pos2 && this._dragThumb==0) {
				if(position<0) position=0;
				this._positions=this.Height-this._thumbWidth;
				if(position>=this._positions) position=this._positions-1;
				if(!this._usePair || !this._nearStop) {
					if(position!=this._pos2) {
						this._pos2 = position; this.FirePosition(2); this.Invalidate();
					}
				} else {
					if(position-this._pos1<this._nearRange) {
						position=this._pos1+this._nearRange;
						// No room below, so the second thumb goes to the last position and pulls
						// the first along. Example: with 88 positions, NearRange 10 and pos1 80, a
						// request of 82 gives 90, which is at least 88, so pos2 becomes 87 and
						// pos1 becomes 77.
						if(position>=this._positions) {
							this._pos2=this._positions-1;
							this._pos1=this._pos2-this._nearRange;
							this.FirePosition(2); this.FirePosition(1); this.Invalidate();
							return;
						}
					}
					if(position!=this._pos2) {
						this._pos2=position; this.FirePosition(2); this.Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// State is checked before drawing because a resize can leave stored values out of range;
		/// the corrections fire events from inside painting.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			if(this._disposed) return;

			this._positions=this.Height-this._thumbWidth;

			// Shrinking the control can leave a thumb past the end; it is pulled to the last
			// position and reported.
			if(this._pos1>=this._positions) { this._pos1 = this._positions-1; this.FirePosition(1); }
			if(this._pos2>=this._positions) { this._pos2 = this._positions-1; this.FirePosition(2); }
			// A NearRange that no longer fits the track is dropped to 0.
			if(this._nearRange>=this._positions-1) this._nearRange = 0;
			if(this._nearStop && this._usePair && this._pos2-this._pos1<this._nearRange) {
				this._pos1 = this._pos2-this._nearRange;
				if(this._pos1<0) { this._pos1 = 0; this._pos2 = this._nearRange; this.FirePosition(2); }
				this.FirePosition(1);
			}

			// The buffer keeps the control's size; a new one is made only when none exists or the
			// size differs.
			if(this._buffer==null) this._buffer = new Bitmap(this.Width, this.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
			else if(this._buffer.Width!=this.Width || this._buffer.Height!=this.Height) {
				this._buffer.Dispose();
				this._buffer = new Bitmap(this.Width, this.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
			}

			Point[] _tri=new Point[3];
			
			// Half the thumb width. The track starts this far down so a thumb at position 0 fits
			// whole, with its tip at y = tCenter; ThumbWidth 12 gives 6.
			int _tCenter=this._thumbWidth/2;
			int _tOffset=0;

			// With ticks on the far side, any enabled tick kind shifts the rule and thumbs in by
			// TickSize percent of Width; Width 20 and TickSize 25 give 5 pixels.
			if(!this._tickSame) {
				if(this._endTick) _tOffset=this._tickSize;
				if(this._middleTick) _tOffset=this._tickSize;
				if(this._quarterTick) _tOffset=this._tickSize;
			}
			if(_tOffset!=0) { _tOffset = (this.Width*_tOffset)/100; }

			Rectangle _cr=new Rectangle(0,0, this.Width, this.Height);

			Graphics _g=Graphics.FromImage(this._buffer);
			_g.PageUnit=GraphicsUnit.Pixel;

			Brush _bgB=new SolidBrush(this.BackColor);
			Brush _lB=new SolidBrush(this._lineColor);
			Brush _aB=new SolidBrush(this._thumb1Color);
			Brush _bB=new SolidBrush(this._thumb2Color);
			Brush _tlBr=new SolidBrush(this._thumbLineColor);

			_g.FillRectangle(_bgB, _cr);

			Pen _p=new Pen(_lB, 1);
			if(this._leftSide) {
				// One line per pixel of LineHeight, running from tCenter to tCenter + Positions -
				// 1, the range that the thumb tips cover.
				for(int i=0; i<this._lineHeight; i++) _g.DrawLine(_p, new Point(i+_tOffset, _tCenter), new Point(i+_tOffset, _tCenter+this._positions-1));
			} else {
				for(int i=0; i<this._lineHeight; i++) _g.DrawLine(_p, new Point(this.Width-i-1-_tOffset, _tCenter), new Point(this.Width-i-1-_tOffset, _tCenter+this._positions-1));
			}
			// Ticks fill the gap left by the offset: end ticks at the first and last tip rows, the
			// middle tick at half, and quarter ticks at a quarter and three quarters of Positions.
			if(_tOffset!=0) {
				if(this._leftSide) {
					if(this._endTick) { _g.DrawLine(_p, new Point(0, _tCenter), new Point(_tOffset, _tCenter)); _g.DrawLine(_p, new Point(0, _tCenter+this._positions-1), new Point(_tOffset, _tCenter+this._positions-1)); }
					if(this._middleTick) { _g.DrawLine(_p, new Point(0, _tCenter+this._positions/2), new Point(_tOffset, _tCenter+this._positions/2)); }
					if(this._quarterTick) { _g.DrawLine(_p, new Point(0, _tCenter+this._positions/4), new Point(_tOffset, _tCenter+this._positions/4)); _g.DrawLine(_p, new Point(0, _tCenter+this._positions*3/4), new Point(_tOffset, _tCenter+this._positions*3/4)); }
				} else {
					if(this._endTick) { _g.DrawLine(_p, new Point(this.Width-1, _tCenter), new Point(this.Width-1-_tOffset, _tCenter)); _g.DrawLine(_p, new Point(this.Width-1, _tCenter+this._positions-1), new Point(this.Width-1-_tOffset, _tCenter+this._positions-1)); }
					if(this._middleTick) { _g.DrawLine(_p, new Point(this.Width-1, _tCenter+this._positions/2), new Point(this.Width-1-_tOffset, _tCenter+this._positions/2)); }
					if(this._quarterTick) { _g.DrawLine(_p, new Point(this.Width-1, _tCenter+this._positions/4), new Point(this.Width-1-_tOffset, _tCenter+this._positions/4)); _g.DrawLine(_p, new Point(this.Width-1, _tCenter+this._positions*3/4), new Point(this.Width-1-_tOffset, _tCenter+this._positions*3/4)); }
				}
			} else {
				// With ticks on the thumb side there is no offset, so end ticks run from the edge
				// out to TickSize percent of Width.
				if(this._endTick && this._tickSize!=0) {
					int _eOffset = this.Width;
					_eOffset = (_eOffset*this._tickSize)/100;

					if(this._leftSide) {
						_g.DrawLine(_p, new Point(0, _tCenter), new Point(_eOffset, _tCenter));
						_g.DrawLine(_p, new Point(0, _tCenter+this._positions-1), new Point(_eOffset, _tCenter+this._positions-1));
					} else {
						_g.DrawLine(_p, new Point(this.Width-1, _tCenter), new Point(this.Width-1-_eOffset, _tCenter));
						_g.DrawLine(_p, new Point(this.Width-1, _tCenter+this._positions-1), new Point(this.Width-1-_eOffset, _tCenter+this._positions-1));
					}
				}
			}

			// The tip touches the rule's inner side and the base lies on the far edge, spanning
			// pos to pos + 2*tCenter. Example: pos1 0 and ThumbWidth 12 put the tip at y 6 and the
			// base from y 0 to 12.
			if(this._leftSide) {
				_tri[0].Y = this._pos1+_tCenter;
				_tri[0].X = this._lineHeight+_tOffset;
				_tri[1].Y = _tri[0].Y+_tCenter;
				_tri[1].X = this.Width-1;
				_tri[2].Y = _tri[0].Y-_tCenter;
				_tri[2].X = this.Width-1;
			} else {
				// Mirrored for a rule on the right edge: the tip points right and the base lies on
				// x 0.
				_tri[0].Y = this._pos1+_tCenter;
				_tri[0].X = this.Width-1-this._lineHeight-_tOffset;
				_tri[1].Y = _tri[0].Y+_tCenter;
				_tri[1].X = 0;
				_tri[2].Y = _tri[0].Y-_tCenter;
				_tri[2].X = 0;
			}

			_p.Dispose();
			// Thumb outlines use TLColor; the earlier pen used LineColor and is released first.
			_p=new Pen(_tlBr, 1);

			_g.FillPolygon(_aB, _tri);
			_g.DrawPolygon(_p, _tri);

			// The second thumb is drawn after the first, so it covers it where they overlap.
			if(this._usePair) {
				if(this._leftSide) {
					_tri[0].Y = this._pos2+_tCenter;
					_tri[0].X = this._lineHeight+_tOffset;
					_tri[1].Y = _tri[0].Y+_tCenter;
					_tri[1].X = this.Width-1;
					_tri[2].Y = _tri[0].Y-_tCenter;
					_tri[2].X = this.Width-1;
				} else {
					_tri[0].Y = this._pos2+_tCenter;
					_tri[0].X = this.Width-1-this._lineHeight-_tOffset;
					_tri[1].Y = _tri[0].Y+_tCenter;
					_tri[1].X = 0;
					_tri[2].Y = _tri[0].Y-_tCenter;
					_tri[2].X = 0;
				}

				_g.FillPolygon(_bB, _tri);
				_g.DrawPolygon(_p, _tri);
			}

			_p.Dispose();
			_bgB.Dispose(); _lB.Dispose(); _aB.Dispose(); _bB.Dispose(); _tlBr.Dispose();
			_g.Dispose();

			e.Graphics.DrawImage(this._buffer, new Point(0, 0));
		}

		protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); this.Invalidate(); }

		/// <summary>
		/// Starts the delayed-change timer if needed and records the reported baseline. Then, for
		/// the left button on an enabled control, it picks a thumb to drag or jumps one to the
		/// clicked spot.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);

			int _my=e.Y;
			int _d1;
			int _d2;
			bool _changed;

			int _off;

			// Converts the cursor Y to the thumb position whose tip would sit under it, clamped
			// with the Positions value cached at the last recompute.
			_my-=this._thumbWidth/2;
			if(_my<0) _my=0;
			if(_my>=this._positions) _my=this._positions-1;

			// A fresh timer replaces any earlier one with each press, and OnMouseMove restarts it on
			// every move, so it ticks only after the mouse has rested for TInterval. The baseline
			// below makes the first tick report only thumbs that actually moved.
			if(this._delayedChange) {
				if(this._stopTimer!=null) this._stopTimer.Dispose();
				this._stopTimer=new System.Windows.Forms.Timer();
				this._stopTimer.Tick+=new EventHandler(this.OnStopTimerTick);
				this._stopTimer.Interval=this._timerInterval;
				this._stopTimer.Enabled=true;
			}
			this._lastPos1=this._pos1;
			this._lastPos2=this._pos2;

			if((e.Button&MouseButtons.Left)==MouseButtons.Left) {
				if(this.Enabled) {
					_changed=false;
					_off=this._thumbWidth/2;

					// The cursor is within half a thumb width of both thumbs at once.
					if(_my>=this._pos1-_off && _my<=this._pos1+_off &&
						_my>=this._pos2-_off && _my<=this._pos2+_off && this._usePair) {
						// Stacked thumbs: reuse the last dragged one, or else choose by track
						// half, then a NearRange check may switch it. At the ends only one can
						// move: pos1 at 0 forces thumb 2, and pos2 at the last position forces
						// thumb 1.
						if(this._pos1==this._pos2) {
							if(this._lastDrag!=0) {
								this._dragThumb = this._lastDrag;
								if(this._nearStop) {
									if(this._dragThumb==1 && _my>this._pos2-this._nearRange) this._dragThumb=2;
									if(this._dragThumb==2 && _my<this._pos1+this._nearRange) this._dragThumb=1;
								}
							} else {
								if(_my<=this._positions/2) { this._dragThumb = 1; } else { this._dragThumb = 2; }
								if(this._dragThumb==1 && _my>this._pos2-this._nearRange) this._dragThumb=2;
								if(this._dragThumb==2 && _my<this._pos1+this._nearRange) this._dragThumb=1;
							}

							if(this._pos1==0) this._dragThumb=2;
							if(this._pos2==this._positions-1) this._dragThumb=1;
						} else {
							// Overlapping but apart: the nearer thumb wins, and a tie goes to
							// thumb 2.
							_d1=Math.Abs(_my-this._pos1);
							_d2=Math.Abs(_my-this._pos2);

							if(_d1<_d2) { this._dragThumb = 1; } else { this._dragThumb = 2; }
						}
					} else if(_my>=this._pos1-_off && _my<=this._pos1+_off) {
						this._dragThumb = 1;
					} else if(_my>=this._pos2-_off && _my<=this._pos2+_off && this._usePair) {
						this._dragThumb = 2;
					} else if(_my>=0) {
						if(_my<this.Height-1) {
							// Click beside stacked thumbs: above moves the first, below moves the
							// second, and handling ends here.
							if(this._pos1==this._pos2 && this._usePair) {
								if(_my<this._pos1) { this._pos1 = _my; if(!this._delayedChange) { this.FirePosition(1); }; this._dragThumb = 1; this.Invalidate(); return; }
								else if(_my>this._pos2) { this._pos2 = _my; if(!this._delayedChange) { this.FirePosition(2); }; this._dragThumb = 2; this.Invalidate(); return; }
							}

							// Otherwise the nearer thumb jumps to the click, with ties, or a
							// single thumb, going to the first. Events fire now only outside
							// delayed mode; in delayed mode the timer or the release reports them.
							_d1=Math.Abs(this._pos1-_my);
							_d2=Math.Abs(this._pos2-_my);

							if(_d1>_d2 && this._usePair) {
								if(_d2!=0) {
									this._pos2 = _my; this._dragThumb = 2; if(!this._delayedChange) { this.FirePosition(2); }; _changed=true;
								}
							} else {
								if(_d1!=0) {
									this._pos1 = _my; if(!this._delayedChange) { this.FirePosition(1); }; this._dragThumb = 1; _changed=true;
								}
							}
						}
					}
					// A jump can break the NearRange gap; it is restored as in the NearRange
					// setter.
					if(_changed && this._nearStop && this._usePair && this._pos2-this._pos1<this._nearRange) {
						this._pos1 = this._pos2-this._nearRange;
						if(this._pos1<0) {
							this._pos1 = 0; this._pos2 = this._nearRange;
							if(!this._delayedChange) { this.FirePosition(2); this._dragThumb = 2; }
						}
						if(!this._delayedChange) { this.FirePosition(1); this._dragThumb = 1; }
					}

					this.Invalidate();
				}
			}
		}

		/// <summary>
		/// While a thumb is dragged, each move restarts the timer and moves that thumb to the
		/// cursor, stopping NearRange short of the other thumb. Example: pos2 40, NearRange 5,
		/// dragging thumb 1 to 38 stops it at 35.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);

			int _target;
			int _my=e.Y;
			
			_my-=this._thumbWidth/2;
			if(_my<0) _my=0;
			if(_my>=this._positions) _my=this._positions-1;

			if(this._dragThumb!=0) {
				// Remembered so a later press on stacked thumbs picks this one.
				this._lastDrag=this._dragThumb;
				if(this._delayedChange && this._stopTimer!=null) {
					this._stopTimer.Enabled=false;
					this._stopTimer.Interval=this._timerInterval;
					this._stopTimer.Enabled=true;
				}

				if(this._dragThumb==1) {
					_target = _my;
					if(_target<0) _target=0;
					if(_target>=this._positions) _target=this._positions-1;

					if(this._usePair && this._nearStop && _target+this._nearRange>this._pos2) _target=this._pos2-this._nearRange;

					if(_target!=this._pos1) {
						this._pos1 = _target; if(!this._delayedChange) this.FirePosition(1); this.Invalidate();
					}
				} else {
					_target = _my;
					if(_target<0) _target=0;
					if(_target>=this._positions) _target=this._positions-1;

					if(this._usePair && this._nearStop && _target-this._nearRange<this._pos1) _target=this._pos1+this._nearRange;

					if(_target!=this._pos2) {
						this._pos2 = _target; if(!this._delayedChange) this.FirePosition(2); this.Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Ends the delayed-mode timer and reports both thumbs. dragThumb is cleared only after
		/// FirePosition, so positions already reported during the drag are not sent again. A
		/// delayed-mode press that started no drag reports both unconditionally.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp (e);

			if(this._delayedChange && this._stopTimer!=null) {
				this._stopTimer.Enabled=false;
				this._stopTimer.Dispose();
				this._stopTimer=null;
			}

			if(this._dragThumb!=0 || this._delayedChange) {
				this.FirePosition(1);
				if(this._usePair) this.FirePosition(2);
				this._dragThumb=0;
			}
		}

	}
}
