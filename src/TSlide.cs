/*
 * Implements a Windows Forms horizontal slider with one or two triangular thumbs over a rule line,
 * with optional tick marks. Thumb positions are pixel offsets. Code and mouse handling both clamp
 * them to the valid range and, when pairing and near stop are on, keep thumb 2 at least NearRange
 * to the right of thumb 1. Mouse down picks the active thumb in TSMode, mouse move drags it, and
 * mouse up clears TSMode and reports the result. OnPosition1 and OnPosition2 are raised through
 * SendPosEvent, either at once or, with TChange on, from a timer that restarts on every mouse
 * move. Painting renders into a cached bitmap and first re-clamps state to the current size, which
 * can itself raise position events.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;

namespace GarroTix.Controls {
    /// <summary>
    /// Two-thumb slider that paints into a private 32-bit bitmap and then copies it to the screen.
    /// Thumb positions are pixel offsets from 0 to Width - ThumbWidth - 1, and the rule line starts
    /// half a thumb in from the left edge.
    /// </summary>
    public class TSlide:Control {

        // two thumb slider control, can handle horizontal only with vertical drawing at present
        // extended to support single thumb operations

        // field definitions
        private System.Windows.Forms.Timer TTimer = null; // timer for mouse stop events
        /// <summary>
        /// Set by OnMouseMove to the thumb being dragged. OnMouseDown reads it to choose between
        /// two thumbs that sit on the same position.
        /// </summary>
        private int             TLastMode;           // last active slider
        // public properties with persistance
        private int             TWd;                 // thumb width, 5 to Width/3
        private int             TInt;                // timer interval in milliseconds - min 50
        private int             TSMode;              // active slider mode 0 = none, 1 = slider 1, 2 = slider 2
        private bool            TTEnable;            // true = continuous position update event triggering
        private bool            TETicks;             // true = draw end line ticks
        private bool            TMTicks;             // true = draw middle line ticks
        private bool            TQTicks;             // true = draw quarter line ticks
        private bool            TTicksame;           // true = ticks same side as line
        private int             TTSize;              // tick size in % of the control height
        private bool            TPair;               // true = use slider pairs
        private bool            TNR;                 // true = enable crossover near range
        private bool            TTop;                // true = place slider on the top side of the control, false = bottom
        /// <summary>
        /// Pixel offset of thumb 1, kept within 0 to TLWidth - 1 by the setters, the mouse handlers
        /// and OnPaint.
        /// </summary>
        private int             TP1;                 // slider 1 position - changes
        private int             TP2;                 // slider 2 position - changes
        private Color           TLine;               // drawn line color
        private Color           TOutline;            // outline color
        private Color           TFill1;              // left thumb fill color
        private Color           TFill2;              // right thumb fill color
        private int             TLHeight;            // rule line height, 0 - (height/2) <= Height/2
        private int             TNearR;              // crossover near range, 0 to (Positions - 2)
        // non persistent stuff
        private Bitmap          TBmp;                // paint buffer
        /// <summary>
        /// Recomputed as Width - TWd before most uses. For example, Width 100 and thumb width 12
        /// give 88 positions, 0 to 87.
        /// </summary>
        private int             TLWidth;             // width of the rule line
        /// <summary>
        /// Holds the last value reported for thumb 1. OnMouseDown seeds it so that SendPosEvent can
        /// drop repeats during a drag.
        /// </summary>
        private int             TLast1;              // used to detect change
        private int             TLast2;              // used to detect change
        private bool            TDisposing = false; // suppress painting while disposing

        // constructors
        public TSlide() {
            // Defaults are mostly set through the public properties, so their setters run here;
            // TPos2 = 0 changes nothing because TP2 is already 0.
            DoubleBuffered       = true;
            ResizeRedraw         = true;
            TTimer               = null;
            TBmp                 = null;
            TWd                  = 12;
            TP1                  = 0;
            TPos2                = 0;
            ETick                = false;
            MTick                = false;
            QTick                = false;
            TickSize             = 25;
            TopSide              = true;
            NearStop             = false;
            TChange              = false;
            TickSame             = false;
            TInt                 = 500;
            TLastMode            = 0;             // no active sliders yet
            NearRange            = 0;             // off
            TLHeight             = 1;             // 1 pixel line
            TPair                = false;
            // Set before the two thumb colors because both copy it.
            LineColor            = Color.FromArgb(0x00,0x00,0x00); // black
            TLColor         = LineColor;     // black
            TF1Color        = LineColor;     // black
            TF2Color        = SystemColors.ButtonFace;      // grey
            TLWidth              = 100 - TWd;     // 88 movement range too
            TSMode               = 0;             // no active slider
            BackColor            = SystemColors.ButtonFace;
            ForeColor            = SystemColors.WindowText;
            // Width is set after TWd, so Positions starts at 100 - 12 = 88.
            Width                = 100;
            Height               = 20;
            TDisposing           = false;            
        }

        // event handlers
        // make off range positions
        public bool Pos1Allowed(int position) {
            // Tests a candidate thumb 1 position without moving anything. The current position is
            // always accepted. Any other value must lie in 0 to TLWidth - 1 and, with pair and
            // near stop on, must be at least NearRange left of thumb 2. For example, with TP2 40
            // and NearRange 5, 35 passes and 36 fails.
            TLWidth              = Width - TWd;
            bool res             = true;
            if (position != TP1) {
                if (position >= 0 && position < TLWidth) {
                    if (TPair && TNR)
                       res = position + TNearR <= TP2;
                }
                else
                    res          = false;
            }
            return res;
        }
        /// <summary>
        /// Mirror of Pos1Allowed for thumb 2: with pair and near stop on, the value must be at
        /// least NearRange right of thumb 1. For example, with TP1 10 and NearRange 5, 15 passes
        /// and 14 fails.
        /// </summary>
        public bool Pos2Allowed(int position) {
            TLWidth              = Width - TWd;
            bool res             = true;
            if (position != TP2) {
                if (position >= 0 && position < TLWidth) {
                    if (TPair && TNR)
                        res      = TP1 + TNearR <= position;
                }
                else 
                    res          = false;
            }
            return res;
        }
        /// <summary>
        /// Maps a pixel position in 0 to TLWidth - 1 linearly onto 0 to maxVal, rounds, and clamps.
        /// For example, with TLWidth 88, W is 87 and maxVal 1000 gives a factor of about 11.494, so
        /// position 44 becomes 505.75, which rounds to 506, and position 87 becomes 1000.
        /// </summary>
        public int GetScaledPosition(int position,int maxVal) {
            // convert a position to a scaled position depending on the limits of maxVal
            TLWidth              = Width - TWd;    
            double res           = maxVal;
            double W             = TLWidth - 1;
            res                  = res / W;
            int ures;
            // Math.Round with zero digits uses the default to-even rule, so an exact .5 goes to
            // the even neighbour.
            ures                 = (int) Math.Round(res * position,0);
            if (ures < 0) ures   = 0;
            if (ures > maxVal) ures = maxVal;
            return ures;
        }
        /// <summary>
        /// Inverse of GetScaledPosition. It multiplies by TLWidth - 1, divides by maxVal, rounds,
        /// and clamps to the pixel range. For example, 506 of 1000 with TLWidth 88 gives 87 * 506 /
        /// 1000 = 44.02, which rounds to 44, so the round trip lands on the same pixel.
        /// </summary>
        public int GetUnscaledPosition(int position,int maxVal) {
            // convert a scaled position into an actual position
            TLWidth              = Width - TWd;
            double W             = TLWidth - 1;
            double res           = W * position;
            int ures;
            ures                 = (int) Math.Round(res / maxVal,0);
            if (ures < 0) ures   = 0;
            if (ures >= TLWidth) ures = TLWidth - 1;
            return ures;
        }
        // event definitions
        [Description("NewPos contains the new thumb position.")]
        public delegate void SlideEventDelegate(SlideEventArgs e);
        /// <summary>
        /// Carries NewPos, the raw pixel offset of the thumb. Callers use GetScaledPosition to turn
        /// it into their own units.
        /// </summary>
        public class SlideEventArgs:EventArgs {
            private int tpos;
            /// <summary>
            /// Each SendPosEvent call builds a fresh instance, so handlers cannot see each other's
            /// changes.
            /// </summary>
            public SlideEventArgs() {
                tpos     = 0;
            }
            public int NewPos {
                get {
                    return tpos;
                }
                set {
                    tpos = value;
                }
            }
        }
        /// <summary>
        /// Both events are raised only from SendPosEvent and run synchronously on the UI thread
        /// inside mouse, property, timer or paint handling.
        /// </summary>
        [Description("Called when the primary thumb position changes.")]
        public event SlideEventDelegate OnPosition1;
        [Description("Called when the secondary thumb position changes.")]
        public event SlideEventDelegate OnPosition2;

        // persistent property definitions
        [RefreshProperties(RefreshProperties.Repaint)]
        [NotifyParentProperty(true)]
        [Description("Maximum number of positions to scroll the slider thumbs.")]
        public int Positions {
            // Has no field of its own and is derived from Width, so changing ThumbWidth changes it
            // too.
            get {
                return Width - TWd;
            }
            // Setting it resizes the control instead: 200 with a thumb width of 12 sets Width to
            // 212. Values below 8 are ignored.
            set {
                if(value >= 8) {
                    Width     = value + TWd;
                    Invalidate();
                }
            }
        }
        [NotifyParentProperty(true)]
        [Description("Color of drawn marker lines.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color LineColor {
            get {
                return TLine;
            }
            set {
                if (TLine != value) {
                    TLine = value;
                    Invalidate();
                }
            }
        }
        [NotifyParentProperty(true)]
        [Description("Thumb outline color.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color TLColor {
            get {
                return TOutline;
            }
            set {
                if (TOutline != value) {
                    TOutline = value;
                    Invalidate();
                }
            }
        }
        [NotifyParentProperty(true)]
        [Description("Fill color - left thumb.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color TF1Color {
            get {
                return TFill1;
            }
            set {
                if(TFill1 != value) {
                    TFill1 = value;
                    Invalidate();
                }
            }
        }
        [NotifyParentProperty(true)]
        [Description("Fill color - right thumb.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color TF2Color {
            get {
                return TFill2;
            }
            set {
                if(TFill2 != value) {
                    TFill2 = value;
                    Invalidate();
                }
            }
        }
        [NotifyParentProperty(true)]
        [Description("Current position of left thumb.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int TPos1 {
            get {
                return TP1;
            }
            // Goes through EditTPos1, which clamps the value and ignores it while a thumb is being
            // dragged.
            set {
                EditTPos1(value);
            }
        }
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Description("Current position of right thumb.")]
        public int TPos2 {
            get {
                return TP2;
            }
            set {
                // Goes through EditTPos2, with the same clamping and the same drag rule as TPos1.
                EditTPos2(value);
            }
        }
        [Description("Height of the rule line, 0 = no rule line.")]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int LineHeight {
            get {
                return TLHeight;
            }
            // Accepts 0 to Height / 2, so a height of 20 allows up to 10. Zero makes the paint
            // loop draw no rows, which hides the line.
            set {
                if(value != TLHeight) {
                    if(value <= (Height / 2) && value >= 0) {
                        TLHeight = value;
                        Invalidate();
                    }
                }
            }
        }
        [NotifyParentProperty(true)]
        [Description("Crossover range (i.e. 5 = slider thumbs can't get within 5 pixels of each other).")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int NearRange {
            get {
                return TNearR;
            }
            // Accepts 0 to TLWidth - 2. When pair and near stop are both on and the thumbs are now
            // too close, thumb 1 is pulled left to TP2 - NearRange.
            set {
                TLWidth = Width - TWd;
                if (value != TNearR) {
                    // must be >= 0 && Near < TLWidth - 1
                    if (value >= 0 && value < TLWidth - 1) {
                        TNearR = value;
                        // For example, TP1 30, TP2 32 and a new range of 5 move TP1 to 27. If TP2
                        // is below the range, thumb 1 goes to 0 and thumb 2 to NearRange, and
                        // thumb 2 is reported first.
                        if (TNR && TPair && TP2 - TP1 < TNearR) {
                            // need to move thets a little apart
                            TP1 = TP2 - TNearR;
                            if (TP1 < 0) {
                                TP1 = 0;
                                TP2 = TNearR;
                                SendPosEvent(2);
                            }
                            SendPosEvent(1);
                        }
                        Invalidate();
                   }
                }
            }
        }
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Description("Width of thumb's triangle base edge.")]
        public int ThumbWidth {
            get {
                return TWd;
            }
            // Accepts values of at least 5 whose double fits within the remaining width under
            // integer division. With Width 100, 33 passes (67 / 2 = 33) and 34 fails (66 / 2 =
            // 33). Width is kept, so the position count shrinks, and OnPaint pulls thumbs back
            // into range.
            set {
                if(TWd != value) {
                    if(value <= ((Width - value) / 2) && value >= 5) {
                        TWd = value;
                        Invalidate();
                    }
                }
            }
        }
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Description("Timer for mouse movement stop event trigger.")]
        public int TInterval {
            get {
                return TInt;
            }
            // Values below 50 are ignored. A running timer picks up the new interval at the next
            // mouse move, because OnMouseMove resets the interval there.
            set {
                if(value != TInt) {
                    if(value >= 50) {
                        TInt = value;
                    }
                }
            }
        }
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Description("Tick mark size, from 0 to 50% of the control size.")]
        public int TickSize {
            get{
                return TTSize;
            }
            // Not range checked. OnPaint treats it as a percent of Height, so 25 on a 20 pixel
            // control gives 5 pixel ticks.
            set {
                if(TTSize != value) {
                    TTSize         = value;
                    Invalidate();
                }
            }
        }
        [NotifyParentProperty(true)]
        [Description("True = enable delayed position change events.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool TChange {
            get {
                return TTEnable;
            }
            // Turning it off disposes any live timer so that no deferred event follows. Turning it
            // on creates nothing until the next mouse down.
            set {
                if (value != TTEnable) {
                    TTEnable               = value;
                    if(TTimer != null && !TTEnable) {
                        TTimer.Enabled     = false;
                        TTimer.Dispose();
                        TTimer             = null;
                    }
                }
            }
        }
        [NotifyParentProperty(true)]
        [Description("True = tick marks are the same side as the thumbs.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool TickSame {
            get {
                return TTicksame;
            }
            set {
                if(TTicksame != value) {
                    TTicksame              = value;
                    Invalidate();
                }
            }
        }
        [NotifyParentProperty(true)]
        [Description("True = draw end line tick marks.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool ETick {
            get {
                return TETicks;
            }
            set {
                if(TETicks != value) {
                    TETicks                   = value;
                    Invalidate();
                }
            }
        }
        [NotifyParentProperty(true)]
        [Description("True = draw middle line tick marks.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool MTick {
            get {
                return TMTicks;
            }
            set {
                if(TMTicks != value) {
                    TMTicks                   = value;
                    Invalidate();
                }
            }
        }
        [NotifyParentProperty(true)]
        [Description("True = draw quarter line tick marks.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool QTick {
            get {
                return TQTicks;
            }
            set {
                if(TQTicks != value) {
                    TQTicks                   = value;
                    Invalidate();
                }
            }
        }
        [NotifyParentProperty(true)]
        [Description("True = use left + right thumbs, false = use one thumb.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool UsePair {
            get {
                return TPair;
            }
            // The push-apart rule from NearRange is applied only when pairing switches on, because
            // the condition also needs TPair.
            set {
                if(value != TPair) {
                    TPair       = value;
                    if (TNR && TPair && TP2 - TP1 < TNearR) {
                        // need to move thets a little apart
                        TP1     = TP2 - TNearR;
                        if(TP1 < 0) {
                            TP1 = 0;
                            TP2 = TNearR;
                            SendPosEvent(2);
                        }
                        SendPosEvent(1);
                    }
                    Invalidate();
                }
            }
        }
        [NotifyParentProperty(true)]
        [Description("True = enable crossover range blocking.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool NearStop {
            get {
                return TNR;
            }
            set {
                if(value != TNR) {
                    TNR             = value;
                    // Same push-apart rule, applied when the flag turns on for a pair.
                    if (TNR && TPair && TP2 - TP1 < TNearR) {
                        // need to move thets a little apart
                        TP1         = TP2 - TNearR;
                        if(TP1 < 0) {
                            TP1     = 0;
                            TP2     = TNearR;
                            SendPosEvent(2);
                        }
                        SendPosEvent(1);
                    }
                    Invalidate();
                }
            }
        }
        [NotifyParentProperty(true)]
        [Description("True = place slider line on the top edge.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool TopSide {
            get {
                return TTop;
            }
            // Chooses the edge that carries the rule line. The thumbs then point at the line from
            // the opposite edge.
            set {
                if(TTop != value) {
                    TTop                   = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// TDisposing is raised first so that a paint during teardown draws nothing. The timer is
        /// stopped before disposal so that no Tick follows, and the bitmap is released.
        /// </summary>
        protected override void Dispose(bool disposing) {
            TDisposing                     = true;
            if (TTimer != null) {
                TTimer.Enabled             = false;
                TTimer.Dispose();
                TTimer     = null;
            }
            if (TBmp != null) {
                TBmp.Dispose();
                TBmp = null;
            }
            base.Dispose(disposing);
        }
        // timer events
        private void TimerEvent(object sender, EventArgs e) {
            // called when the timer interval has expired
            // send a changing event
            if (TTEnable) {
                // Thumb 2 is reported before thumb 1. During a drag SendPosEvent drops unchanged
                // values, so repeated ticks while the pointer rests send nothing new.
                if (TPair)
                    SendPosEvent(2);
                SendPosEvent(1);
            }
        }
        /// <summary>
        /// Nothing is sent when no handler is attached. While a thumb is being dragged (TSMode
        /// set), an event is sent only if the position differs from the last one reported.
        /// Otherwise it is always sent, and TLast records it.
        /// </summary>
        private void SendPosEvent(int slidenum) {
            // check for null event and send position event
            SlideEventArgs tc = new SlideEventArgs();
            // A slidenum other than 1 or 2 does nothing. TLast is updated after the handler
            // returns, so an exception from a handler leaves it unchanged.
            if (slidenum == 1 && OnPosition1 != null) {
                tc.NewPos           = TP1;
                if(TSMode != 0) {
                    if(TP1 != TLast1) {
                        OnPosition1(tc);
                        TLast1      = TP1;
                    }
                }
                else {
                    OnPosition1(tc);
                    TLast1          = TP1;
                }
            }
            else if (slidenum == 2 && OnPosition2 != null) {
                tc.NewPos           = TP2;
                if(TSMode != 0) {
                    if(TP2 != TLast2) {
                        OnPosition2(tc);
                        TLast2      = TP2;
                    }
                }
                else {
                    OnPosition2(tc);
                    TLast2          = TP2;
                }
            }
        }
        /// <summary>
        /// Acts only when no thumb is being dragged (TSMode 0), so code cannot move a thumb out
        /// from under the mouse. The value is first clamped to 0 to TLWidth - 1.
        /// </summary>
        private void EditTPos1(int value) {
            if (value != TP1) {
                if (TSMode == 0) {
                    if (value < 0) value = 0;
                    TLWidth   = Width - TWd;
                    if (value >= TLWidth) value = TLWidth - 1;
                    // Without pair and near stop, the clamped value is taken as is. The inner test
                    // catches a clamp that lands back on TP1.
                    if (!TPair || !TNR) {
                        if (value != TP1) {
                            TP1       = value;
                            SendPosEvent(1);
                            Invalidate();
                        }
                    }
                    else {
                        // pair and near range are active
                        if (TP2 - value < TNearR) {
                            // Too close to thumb 2, so thumb 1 is held NearRange to its left. For
                            // example, TP2 20, NearRange 5 and a request of 18 give 15.
                            value     = TP2 - TNearR;
                            // must reject this change
                            if (value < 0) {
                                // Thumb 2 is nearer to 0 than NearRange, so both thumbs are reset.
                                // For example, TP2 3 and NearRange 5 give TP1 0 and TP2 5, which
                                // means setting thumb 1 can move thumb 2.
                                TP1   = 0;
                                SendPosEvent(1);
                                TP2   = TNearR;
                                SendPosEvent(2);
                                Invalidate();
                                return;
                            }
                        }
                        if (value != TP1) {
                            TP1       = value;
                            SendPosEvent(1);
                            Invalidate();
                        }
                    }
                }
            }
        }
        // sets the value for position 2
        private void EditTPos2(int value) {
            // Same rules as EditTPos1 with the roles swapped: it acts only outside a drag and
            // clamps to 0 to TLWidth - 1.
            if (value != TP2) {
                if (TSMode == 0) {
                    if (value < 0) value = 0;
                    TLWidth   = Width - TWd;
                    if (value >= TLWidth) value = TLWidth - 1;
                    if (!TPair || !TNR) {
                        if (value != TP2) {
                            TP2     = value;
                            SendPosEvent(2);
                            Invalidate();
                        }
                    }
                    else {
                        // pair is active and near range is active
                        if (value - TP1 < TNearR) {
                            // Too close to thumb 1, so thumb 2 is held NearRange to its right. For
                            // example, TP1 50, NearRange 5 and a request of 52 give 55.
                            value   = TP1 + TNearR;
                            // must reject this change
                            if (value >= TLWidth) {
                                // The pushed position would pass the last slot. Thumb 2 goes to
                                // the end and thumb 1 is pushed left: TLWidth 88, TP1 85 and
                                // NearRange 5 give TP2 87 and TP1 82.
                                TP2 = TLWidth - 1;
                                TP1 = TP2 - TNearR;
                                SendPosEvent(2);
                                SendPosEvent(1);
                                Invalidate();
                                return;
                            }
                        }
                        if (value != TP2) {
                            TP2 = value;
                            SendPosEvent(2);
                            Invalidate();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Painting first reconciles state with the current size. It pulls thumbs back onto the
        /// last slot, resets NearRange, and reapplies the push-apart rule, and each of these can
        /// raise position events from inside the paint.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            if(TDisposing != true) {
                int PC, r, TFY;
                TLWidth = Width - TWd;
                if (TP1 >= TLWidth) {
                    TP1 = TLWidth - 1;
                    SendPosEvent(1);
                }
                if (TP2 >= TLWidth) {
                    TP2 = TLWidth - 1;
                    SendPosEvent(2);
                }
                // NearRange drops to 0 when it no longer leaves room, for example after the
                // control shrinks.
                if (TNearR >= (TLWidth - 1)) TNearR = 0;
                if (TNR && TPair && TP2 - TP1 < TNearR) {
                    // need to move thets a little apart
                    TP1     = TP2 - TNearR;
                    if(TP1 < 0) {
                        TP1 = 0;
                        TP2 = TNearR;
                        SendPosEvent(2);
                    }
                    SendPosEvent(1);
                }
                // The bitmap is kept between paints and replaced only when the control size
                // differs from it.
                if(TBmp == null)
                    TBmp = new Bitmap(Width,Height,PixelFormat.Format32bppRgb);
                else if(TBmp.Width != Width || TBmp.Height != Height) {
                    TBmp.Dispose();
                    TBmp = new Bitmap(Width,Height,PixelFormat.Format32bppRgb);
                }
                Rectangle rect1;
                Point[] poly    = new Point[3];
                // spacing offset
                PC              = TWd / 2;
                TFY             = 0;
                // With TickSame false, any enabled tick type reserves a band of TickSize percent
                // between the line's edge and the rule line. The line is shifted inward by that
                // band. With TickSame true, TFY stays 0 and the fallback branch below draws end
                // ticks only.
                if (!TTicksame) {
                    if (TETicks)  TFY = TTSize;
                    if (TMTicks)  TFY = TTSize;
                    if (TQTicks)  TFY = TTSize;
                }
                int TickLen;
                if (TFY != 0) {
                    TickLen           = Height;
                    // Percent to pixels with integer division: Height 20 and TickSize 25 give a 5
                    // pixel band.
                    TickLen           = TickLen * TFY / 100;
                    TFY               = TickLen;
                }
                rect1                 = new Rectangle(0,0,Width,Height);
                Graphics g            = Graphics.FromImage(TBmp);
                g.PageUnit            = GraphicsUnit.Pixel;
                Brush Back            = new SolidBrush(BackColor);
                Brush LineB           = new SolidBrush(LineColor);
                Brush C1T             = new SolidBrush(TFill1);
                Brush C2T             = new SolidBrush(TFill2);
                Brush BL              = new SolidBrush(TOutline);
                g.FillRectangle(Back,rect1);
                Pen Tp1               = new Pen(LineB,1.0F);
                // Draw the baseline, if the thickness is zero, don't draw.
                if (TTop) {
                    for (r = 0; r < TLHeight; r++) {
                        g.DrawLine(Tp1,new Point(PC,r + TFY),new Point(PC + TLWidth - 1,r + TFY));
                    }
                }
                else {
                    for (r = 0; r < TLHeight; r++) {
                        g.DrawLine(Tp1,new Point(PC,Height - r - 1 - TFY),new Point(PC + TLWidth - 1,Height - r - 1 - TFY));
                    }
                }
                // draw tick marks, if used
                if (TFY != 0) {
                    if (TTop) {
                        if (TETicks) {
                            g.DrawLine(Tp1,new Point(PC,0),new Point(PC,TFY));
                            g.DrawLine(Tp1,new Point(PC + TLWidth - 1,0),new Point(PC + TLWidth - 1,TFY));
                        }
                        if (TMTicks) {
                            g.DrawLine(Tp1,new Point(PC + (TLWidth / 2),0),new Point(PC + (TLWidth / 2),TFY));
                        }
                        if (TQTicks) {
                            g.DrawLine(Tp1,new Point(PC + (TLWidth / 4),0),new Point(PC + (TLWidth / 4),TFY));
                            g.DrawLine(Tp1,new Point(PC + ((TLWidth * 3) / 4),0),new Point(PC + ((TLWidth * 3) / 4),TFY));
                        }
                    }
                    else {
                        if (TETicks) {
                            g.DrawLine(Tp1,new Point(PC,Height - 1),new Point(PC,Height - 1 - TFY));
                            g.DrawLine(Tp1,new Point(PC + TLWidth - 1,Height - 1),new Point(PC + TLWidth - 1,Height - 1 - TFY));
                        }
                        if (TMTicks) {
                            g.DrawLine(Tp1,new Point(PC + (TLWidth / 2),Height - 1),new Point(PC + (TLWidth / 2),Height - 1 - TFY));
                        }
                        if (TQTicks) {
                            g.DrawLine(Tp1,new Point(PC + (TLWidth / 4),Height - 1),new Point(PC + (TLWidth / 4),Height - 1 - TFY));
                            g.DrawLine(Tp1,new Point(PC + ((TLWidth * 3) / 4),Height - 1),new Point(PC + ((TLWidth * 3) / 4),Height - 1 - TFY));
                        }
                    }
                }
                else if (TETicks && TickSize != 0) {
                    TickLen       = Height;
                    TickLen       = TickLen * TickSize / 100;
                    if (TTop) {
                        g.DrawLine(Tp1,new Point(PC,0),new Point(PC,TickLen));
                        g.DrawLine(Tp1,new Point(PC + TLWidth - 1,0),new Point(PC + TLWidth - 1,TickLen));
                    }
                    else {
                        g.DrawLine(Tp1,new Point(PC,Height - 1),new Point(PC,Height - 1 - TickLen));
                        g.DrawLine(Tp1,new Point(PC + TLWidth - 1,Height - 1),new Point(PC + TLWidth - 1,Height - 1 - TickLen));
                    }
                }
                // The apex touches the inner side of the line and tick band, and the base lies on
                // the opposite edge. For example, TP1 10, thumb width 12, line height 1, no ticks
                // and Height 20 on top give the apex (16,1) and the base corners (22,19) and
                // (10,19).
                if (TTop) {
                    poly[0].X = TP1 + PC;
                    poly[0].Y = TLHeight + TFY;
                    poly[1].X = poly[0].X + PC;
                    poly[1].Y = Height - 1;
                    poly[2].X = poly[0].X - PC;
                    poly[2].Y = Height - 1;
                }
                else {
                    poly[0].X = TP1 + PC;
                    poly[0].Y = Height - 1 - TLHeight - TFY;
                    poly[1].X = poly[0].X + PC;
                    poly[1].Y = 0;
                    poly[2].X = poly[0].X - PC;
                    poly[2].Y = 0;
                }
                Tp1.Dispose();
                // The line pen is swapped for an outline pen that both thumbs share.
                Tp1  = new Pen(BL, 1.0F);
                g.FillPolygon(C1T, poly);
                g.DrawPolygon(Tp1, poly);
                // Thumb 2 is drawn after thumb 1, so where they overlap thumb 2 covers thumb 1.
                if (TPair) {
                    if (TTop) {
                        poly[0].X = TP2 + PC;
                        poly[0].Y = TLHeight + TFY;
                        poly[1].X = poly[0].X + PC;
                        poly[1].Y = Height - 1;
                        poly[2].X = poly[0].X - PC;
                        poly[2].Y = Height - 1;
                    }
                    else {
                        poly[0].X = TP2 + PC;
                        poly[0].Y = Height - 1 - TLHeight - TFY;
                        poly[1].X = poly[0].X + PC;
                        poly[1].Y = 0;
                        poly[2].X = poly[0].X - PC;
                        poly[2].Y = 0;
                    }
                    g.FillPolygon(C2T, poly);
                    g.DrawPolygon(Tp1, poly);
                }
                Tp1.Dispose();
                Back.Dispose();
                LineB.Dispose();
                C1T.Dispose();
                C2T.Dispose();
                BL.Dispose();
                g.Dispose();
                // The finished frame reaches the screen in one copy.
                e.Graphics.DrawImage(TBmp,new Point(0,0));
            }
        }
        protected override void OnEnabledChanged(EventArgs e) {
            // handle enabled property
            base.OnEnabledChanged (e);
            // Enabled is not drawn differently; it only decides whether OnMouseDown reacts to the
            // left button.
            Invalidate();
        }
        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown (e);
            // mouse down event
            int TX;
            // The pointer x is shifted left by half a thumb, so clicking a thumb's centre maps to
            // its position. It is then clamped with the TLWidth last stored by a setter or paint.
            TX            = e.X;
            // offset the click by half the control size so that the thumb aligns with the position given.
            TX           -= TWd / 2;
            if (TX < 0) TX = 0;
            if (TX >= TLWidth) TX = TLWidth - 1;
            // A new timer replaces any running one on every press. TLast is seeded with the current
            // positions so that only real changes are reported during the drag.
            if(TTEnable) {
                // create a timer that executes this event
                if (TTimer != null) TTimer.Dispose();
                TTimer                  = new System.Windows.Forms.Timer();
                TTimer.Tick            += new System.EventHandler(this.TimerEvent);
                TTimer.Interval         = TInt;
                TTimer.Enabled          = true;
            }
            TLast1                      = TP1;
            TLast2                      = TP2;
            // Only a left press on an enabled control selects a thumb. Other presses still restart
            // the timer and reseed TLast.
            if((e.Button & MouseButtons.Left) == MouseButtons.Left && Enabled) {
                bool Chg  = false;
                int PC    = TWd / 2;
                int d1, d2;
                // The click lies within half a thumb of both thumbs, which needs a pair. If they
                // share a position, the last dragged thumb or the side of the control chooses,
                // then near range and edge rules override. Otherwise the nearer thumb wins, and a
                // tie goes to thumb 2.
                if (TX >= (TP1 - PC) && TX <= (TP1 + PC) && TX >= (TP2 - PC) && TX <= (TP2 + PC) && TPair) {
                    // overlapping clicks
                    if (TP1 == TP2) {
                        // TLastMode keeps the previous choice, so repeated grabs of stacked thumbs
                        // keep pulling the same one apart.
                        if (TLastMode != 0) {
                            TSMode            = TLastMode;
                            if (TNR) {
                                if (TSMode == 1) {
                                    if (TX > (TP2 - TNearR)) {
                                        TSMode = 2;
                                    }
                                }
                                if (TSMode == 2) {
                                    if (TX < (TP1 + TNearR)) {
                                        TSMode = 1;
                                    }
                                }
                            }
                        }
                        else {
                            // With no history, the left half of the range picks thumb 1 and the
                            // right half picks thumb 2. With TLWidth 88, x 44 picks thumb 1.
                            if (TX <= (TLWidth / 2))
                                TSMode     = 1;
                            else 
                                TSMode     = 2;
                            // apply near stop rules
                            if (TSMode == 1) {
                                if (TX > (TP2 - TNearR)) {
                                    TSMode = 2;
                                }
                            }
                            if (TSMode == 2) {
                                if (TX < (TP1 + TNearR)) {
                                    TSMode = 1;
                                }
                            }
                        }
                        // if one is already at the edge, push the other one
                        // so it doesn't get stuck
                        if (TP1 == 0)
                            TSMode    = 2;
                        if (TP2 == (TLWidth - 1))
                            TSMode    = 1;
                    }
                    else {
                        d1            = Math.Abs(TX - TP1);
                        d2            = Math.Abs(TX - TP2);
                        if (d1 < d2)
                            TSMode    = 1;
                        else
                            TSMode    = 2;
                    }
                }
                else if (TX >= (TP1 - PC) && TX <= (TP1 + PC))
                    TSMode        = 1;
                else if (TX >= (TP2 - PC) && TX <= (TP2 + PC) && TPair)
                    TSMode        = 2;
                else {
                    // adjust the appropriate thumb
                    if (TX >= 0 && TX < (Width - 1)) {
                        // The click is off both thumbs. When they coincide, the side of the click
                        // picks the thumb to jump there, and the method returns before the near
                        // stop check. TSMode is set so that the press can turn into a drag.
                        if (TP1 == TP2 && TPair) {
                            if (TX < TP1) {
                                // move left 1 position
                                TP1 = TX;
                                if (!TTEnable)
                                    SendPosEvent(1);
                                TSMode = 1;
                                Invalidate();
                                return;
                            }
                            else if (TX > TP2) {
                                // move right 1 position
                                TP2 = TX;
                                if (!TTEnable)
                                    SendPosEvent(2);
                                TSMode = 2;
                                Invalidate();
                                return;
                            }
                        }
                        // Otherwise the nearer thumb jumps to the click, a tie goes to thumb 1,
                        // and without a pair it is always thumb 1. A distance of 0 changes
                        // nothing. With TChange on, no event is sent here and the timer or mouse
                        // up reports instead.
                        d1   = Math.Abs(TP1 - TX);
                        d2   = Math.Abs(TP2 - TX);
                        if (d1 <= d2 || !TPair) {
                            if (d1 != 0) {
                                TP1        = TX;
                                if (!TTEnable)
                                    SendPosEvent(1);
                                TSMode     = 1;
                                Chg        = true;
                            }
                        }
                        else {
                            if (d2 != 0) {
                                TP2        = TX;
                                TSMode     = 2;
                                if (!TTEnable)
                                    SendPosEvent(2);
                                Chg        = true;
                            }
                        }
                    }
                }
                // near stop checks
                if (Chg) {
                    // Same push-apart rule as the NearRange setter, applied to the thumb that just
                    // jumped.
                    if (TNR && TPair && TP2 - TP1 < TNearR) {
                        // need to move thets a little apart
                        TP1                = TP2 - TNearR;
                        if (TP1 < 0) {
                            TP1            = 0;
                            TP2            = TNearR;
                            if (!TTEnable) {
                                SendPosEvent(2);
                                TSMode     = 2;
                            }
                        }
                        if (!TTEnable) {
                            SendPosEvent(1);
                            TSMode         = 1;
                        }
                    }
                }
                Invalidate();
            }
        }
        
        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove (e);
            // slider movement and event
            int TX;
            int ix;
            // Same half-thumb shift and clamp as OnMouseDown.
            TX     = e.X;
            TX    -= TWd / 2;
            if (TX < 0) TX = 0;
            if (TX >= TLWidth) TX = TLWidth - 1;
            // Nothing moves unless OnMouseDown chose a thumb, so hovering has no effect.
            if (TSMode != 0) {      // slider has been detected
                TLastMode             = TSMode;
                // Toggling Enabled restarts the countdown, so a tick comes only once the pointer
                // has rested for TInterval milliseconds.
                if (TTEnable && TTimer != null) {
                    TTimer.Enabled    = false;
                    TTimer.Interval   = TInt;
                    TTimer.Enabled    = true;
                }
                if (TSMode == 1) {
                    // adjust slider 1 position
                    ix                = TX;
                    if (ix < 0) ix    = 0;
                    if (ix >= TLWidth) ix = TLWidth - 1;
                    // Thumb 1 stops NearRange short of thumb 2. For example, TP2 40, NearRange 5
                    // and a pointer at 38 give 35.
                    if (TPair && TNR && ix + TNearR > TP2) {
                        ix   = TP2 - TNearR;
                    }
                    if (ix != TP1) {
                        TP1     = ix;
                        if (!TTEnable)
                            SendPosEvent(1);
                        Invalidate();
                        return;
                    }
                }
                else {
                    // adjust slider 2 position
                    ix                = TX;
                    if (ix < 0) ix    = 0;
                    if (ix >= TLWidth) ix = TLWidth - 1;
                    // Thumb 2 stops NearRange past thumb 1. For example, TP1 10, NearRange 5 and a
                    // pointer at 12 give 15.
                    if (TPair && TNR && ix - TNearR < TP1) {
                        ix = TP1 + TNearR;
                    }
                    if (ix != TP2) {
                        TP2           = ix;
                        if (!TTEnable)
                            SendPosEvent(2);
                        Invalidate();
                    }
                }
            }
        }
        
        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp (e);
            // mouse up event
            // kill the timer when the mouse button is released
            if(TTEnable) {
                // The timer is disposed on release so that no deferred tick fires after the drag
                // ends.
                if(TTimer != null) {
                    TTimer.Enabled = false;
                    TTimer.Dispose();
                    TTimer         = null;
                }
            }
            // the trigger for this routine may be an active slider or timed events
            if (TSMode != 0 || TTEnable) {
                SendPosEvent(1);
                if (TPair)
                    SendPosEvent(2);
                TSMode   = 0;
            }
        }
    }
}
