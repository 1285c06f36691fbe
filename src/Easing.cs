/*
 * Static easing curves that map a progress value k, normally 0 to 1, to an eased value, each
 * family offering In, Out and InOut forms. Except Sinusoidal, each InOut splits at k = 0.5,
 * running an In-shaped half and an Out-shaped half each scaled by 0.5. Back and Elastic pass
 * outside 0..1 on the way.
 */
using UnityEngine;

public class Easing {

	public static float Linear (float k) {
		return k;
	}

	public class Quadratic {
		public static float In (float k) {
	        return k * k;
	    }

	    public static float Out (float k) {
	        return k * (2 - k);
	    }

	    public static float InOut (float k) {
	        // Worked case k = 0.75: k becomes 1.5, then --k makes it 0.5 before (k - 2) reads it,
	        // so -0.5 * (0.5 * -1.5 - 1) = 0.875.
	        if ((k *= 2) < 1) return 0.5f * k * k;
	        return -0.5f * (--k * (k - 2) - 1);
	    }
	}

	public class Cubic {
	    public static float In (float k) {
	        return k * k * k;
	    }

	    public static float Out (float k) {
	        // --k runs before the other factors are read, so all three use k - 1: k = 0.5 gives 1
	        // + (-0.5)^3 = 0.875.
	        return 1 + ( --k ) * k * k;
	    }

	    public static float InOut (float k) {
	        if ((k *= 2) < 1) return 0.5f * k * k * k;
	        // In the second half k -= 2 maps the doubled value 1..2 onto -1..0, so the result
	        // climbs from 0.5 to 1.
	        return 0.5f * ((k -= 2) * k * k + 2);
	    }
	}

	public class Quartic {
	    public static float In (float k) {
	        return k * k * k * k;
	    }

	    public static float Out (float k) {
	        return 1 - ( --k ) * k * k * k;
	    }

	    public static float InOut (float k) {
	        if ((k *= 2) < 1) return 0.5f * k * k * k * k;
	        return -0.5f * ((k -= 2) * k * k * k - 2);
	    }
	}

	public class Quintic {
	    public static float In (float k) {
	        return k * k * k * k * k;
	    }

	    public static float Out (float k) {
	        return 1 + ( --k ) * k * k * k * k;
	    }

	    public static float InOut (float k) {
	        if ((k *= 2) < 1) return 0.5f * k * k * k * k * k;
	        return 0.5f * ((k -= 2) * k * k * k * k + 2);
	    }
	}

	public class Sinusoidal {
	    public static float In (float k) {
	        return 1 - Mathf.Cos(k * Mathf.PI / 2);
	    }

	    public static float Out (float k) {
	        return Mathf.Sin(k * Mathf.PI / 2);
	    }

	    public static float InOut (float k) {
	        return 0.5f * (1 - Mathf.Cos(Mathf.PI * k));
	    }
	}

	public class Exponential {
	    public static float In (float k) {
	        // 1024 is 2 to the 10th, so this is 2^(10(k - 1)); the formula alone gives 1/1024 at k
	        // = 0, hence the explicit 0.
	        return k == 0 ? 0 : Mathf.Pow(1024, k - 1);
	    }

	    public static float Out (float k) {
	        return k == 1 ? 1 : 1 - Mathf.Pow(2, -10 * k);
	    }

	    public static float InOut (float k) {
	        if (k == 0) return 0;
	        if (k == 1) return 1;
	        if ((k *= 2) < 1) return 0.5f * Mathf.Pow(1024, k - 1);
	        return 0.5f * (-Mathf.Pow(2, -10 * (k - 1)) + 2);
	    }
	}

	public class Circular {
	    public static float In (float k) {
	        return 1 - Mathf.Sqrt( 1 - k * k );
	    }

	    public static float Out (float k) {
	        return Mathf.Sqrt( 1 - ( --k ) * k );
	    }

	    public static float InOut (float k) {
	        if ((k *= 2) < 1) return -0.5f * (Mathf.Sqrt(1 - k * k) - 1);
	        return 0.5f * (Mathf.Sqrt(1 - (k -= 2) * k) + 1);
	    }
	}

	public class Elastic {
	    public static float In (float k) {
	        if (k == 0) return 0;
	        if (k == 1) return 1;
	        // A sine of period 0.4 in k under a growing envelope; at k = 0 the formula alone gives
	        // about -1/1024, so the guards pin the ends.
	        return -Mathf.Pow(2, 10 * (k -= 1)) * Mathf.Sin((k - .1f) * (2 * Mathf.PI) / .4f);
	    }

	    public static float Out (float k) {
	        if (k == 0) return 0;
	        if (k == 1) return 1;
	        // The 0.1 shift is a quarter of the 0.4 period: at k = 0 the sine is sin(-π/2) = -1,
	        // so 1 * -1 + 1 = 0.
	        return Mathf.Pow(2, -10 * k) * Mathf.Sin((k - .1f) * (2 * Mathf.PI) / .4f) + 1;
	    }

	    public static float InOut (float k) {
	        if ((k *= 2) < 1) { return -.5f * Mathf.Pow(2, 10 * (k -= 1)) * Mathf.Sin( (k - .1f) * (2 * Mathf.PI) / .4f); }
	        return Mathf.Pow(2, -10 * (k -= 1)) * Mathf.Sin( (k - .1f) * (2 * Mathf.PI) / .4f) * .5f + 1;
	    }
	}

	public class Back {
		/// <summary>
		/// s sets how far In dips below 0 and Out rises above 1, and s2 does the same for InOut:
		/// In(0.5) = 0.25 * (2.70158 * 0.5 - 1.70158) ≈ -0.088.
		/// </summary>
		private static float s = 1.70158f;
		private static float s2 = 2.5949095f;
	    public static float In (float k) {
	        return k * k * ((s + 1) * k - s);
	    }

	    public static float Out (float k) {
	        return (k -= 1) * k * ((s + 1) * k + s) + 1;
	    }

	    public static float InOut (float k) {
	        if ((k *= 2) < 1) return 0.5f * (k * k * ((s2 + 1) * k - s2));
	        return 0.5f * ((k -= 2) * k * ((s2 + 1) * k + s2) + 2);
	    }
	}

	public class Bounce {
	    public static float In (float k) {
			// Mirrors Out in both axes, so the bounces come near the start instead of the end.
			return 1f - Out(1 - k);
	    }

	    public static float Out (float k) {
	        // Four parabolic arcs split at 1, 2 and 2.5 over 2.75; 7.5625 is 2.75 squared, so the
	        // first arc reaches 1 at k = 1/2.75, and each later arc touches 1 at both ends and
	        // dips only to its offset at its centre.
	        if (k < 1/2.75f) {
				return 7.5625f * k * k;
			} else {
				if (k < 2/2.75f) {
					return 7.5625f * (k -= 1.5f/2.75f) * k + 0.75f;
				} else {
					if (k < 2.5f/2.75f) {
						return 7.5625f * (k -= 2.25f/2.75f) * k + 0.9375f;
					} else {
						return 7.5625f * (k -= 2.625f/2.75f) * k + 0.984375f;						
					}
				}
			}
	    }

	    public static float InOut (float k) {
	        if (k < 0.5f) return In(k * 2) * 0.5f;
	        return Out(k * 2 - 1) * 0.5f + 0.5f;
	    }
	}
}
