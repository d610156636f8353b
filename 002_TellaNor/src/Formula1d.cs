/*
 * Maps a float to a float. The base class returns its input, one subclass returns a scaled natural
 * logarithm, and the other returns samples from a precomputed half sine wave.
 */
using System;


namespace TellaNor
{
    class Formula1d
    {
        public virtual float Calculate( float x ) {
            return x;
        }
    }

    class PrettyFormula1d : Formula1d
    {
        float mul = 1.0f;

        public PrettyFormula1d( float mul ) {
            this.mul = mul;
        }
        public override float Calculate( float x) {
            // Returns mul times the natural log of x. For example, mul 2 and x = e give 2.
            return (float)(mul * Math.Log( x ));
        }
    }

    class WaveFormula1d : Formula1d
    {
        static float[] values;
        /// <summary>
        /// Fills 64 samples of one half sine period scaled to 20, shared by every instance. Index 0
        /// is 0, index 32 is 20 and index 63 is about 0.98.
        /// </summary>
        static WaveFormula1d() {
            values = new float[ 64 ];

            for( int i=0; i < 64; i++) {
                values[ i ] = 20 * (float)Math.Sin( (i/64.0f) * Math.PI );
            }
        }

        float limit = 1.0f;

        public WaveFormula1d( float limit ) {
            this.limit = limit;
        }

        public override float Calculate( float x) {
            // Maps x from 0 to limit onto indexes 0 to 63 by truncation. For example, with limit
            // 1, x = 0.5 gives index 31, which is about 19.98. An x of at least 64/63 of limit
            // returns the last sample.
            int index = (int)(63 * x / limit);

            if ( index >= 64) {
                return values[ 63 ];
            }
            return values[ index ];
        }
    }
}
