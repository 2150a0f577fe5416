/*
 * Precomputes sine and cosine for each whole degree and serves them from a lazily created shared
 * instance.
 */
using System;


namespace UniverseConquest2{
class SinCosTable{
	double[] _sin;
	double[] _cos;

	static SinCosTable instance;

	public SinCosTable(){
		_sin = new double[360];
		_cos = new double[360];

		for(int i = 0; i < 360; i++){
			double r = i*Math.PI/180.0;
			_sin[i] = Math.Sin(r);
			_cos[i] = Math.Cos(r);
		}
	}//SinCosTable

	public static SinCosTable GetInstance(){
		if(instance == null){
			instance = new SinCosTable();
		}
		return instance;
	}

	/// <summary>
	/// Wraps by steps of 360, so -30 reads index 330 and 725 reads index 5.
	/// </summary>
	public double Sin(int angle){
		while(angle < 0) angle+= 360;
		while(angle >= 360) angle -= 360;
		return _sin[angle];
	}

	public double Cos(int angle){
		while(angle < 0) angle+= 360;
		while(angle >= 360) angle -= 360;

		return _cos[angle];
	}

}//class SinCosTable

}//namespace UniverseConquest2
