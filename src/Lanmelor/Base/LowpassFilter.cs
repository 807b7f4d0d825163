namespace Lanmelor.Base {

/**
 * Creates a low pass filter given accelerometer values
 */
public class LowpassFilter {

   /**
    * Constructor
    */
    public LowpassFilter( ) {
        firstTime = true;
    }

    /**
    * Returns the last filter value (prev value)
    */
    public float Last( ) {
        // Returns 0 before the first Filter call.
        return hatXPrev;
    }

    /**
    * Filter the input accelerometer signal x, with filter stablishe by alpha
    */
    public float Filter( float x, float alpha ) {

        // result filtered accelerometer component
        float filteredValue = 0;

        // workaround to set the first filter position
        if( firstTime == true ) {
            // Seeding with the first sample keeps the output from ramping up from zero.
            firstTime = false;
            filteredValue = x;

        // filter formula
        } else {
            // Example: alpha 0.2, previous 10 and input 20 give 0.2*20 + 0.8*10 = 12. Alpha 1
            // passes the input through, and alpha 0 holds the previous value.
            filteredValue = alpha * x + (1 - alpha) * hatXPrev;
        }

        // set the current value as the next prev value
        hatXPrev = filteredValue;

        // return the filtered value
        return filteredValue;
    }

    //--------------------------------------------------

    /** Flag to the first time being executed **/
    protected bool firstTime;

    /** Previous value filted **/
    protected float hatXPrev;
};
}
