/*
 * Scrambles strings reversibly in two separate pairs of methods. DataEncryption shifts every
 * character and rotates the string, and DataDecryption undoes both steps. DataRandomEncryption
 * shifts by one of two amounts and appends a marker character that tells DataRandomDecryption
 * which shift to reverse.
 */
using UnityEngine;
using System;

/// <summary>
/// Data send or retrieve transcoding.
/// </summary>
public class DataTranscoding {
	
	private const int FACTOR0 = -10;
	private const int FACTOR1 = +13;
	private const int FACTOR3 = +3;
	
	private int factor;
	
	private int randomNum = 0;
	
	public string DataEncryption(string data)
	{
		// The rotation is a third of the length, rounded down, and each character is raised by 10
		// because FACTOR0 is -10. For "abcdef" the third is 2, so the shifted characters come out
		// in the order 2,3,4,5,0,1.
		int factor = data.Length/3;
		char[] before_array = new char[data.Length];
		char[] completed_arry = new char[data.Length];
		
		for(int this_factor = 0;this_factor != data.Length;this_factor++)
		{
			before_array[this_factor] = (char)(data[this_factor] + DataTranscoding.FACTOR0);
		}
		
		int completed_array_num = 0;
		
		for(int head_factor = factor;head_factor != data.Length;head_factor++)
		{
			completed_arry[completed_array_num++] = before_array[head_factor];
		}
		
		for(int tail_factor = 0;tail_factor !=factor;tail_factor++)
		{
			completed_arry[completed_array_num++] = before_array[tail_factor];
		}
		
		data = new string(completed_arry);
		
		return data;
	}
	public string DataDecryption(string data)
	{
		// Encryption keeps the length, so the same third is recovered here. The last third is
		// moved back to the front, then each character is lowered by 10.
		int factor = data.Length/3;
		char[] before_array = new char[data.Length];
		int completed_array_num = 0;
		
		for(int head_factor = (data.Length - factor);head_factor != data.Length;head_factor++)
		{
			before_array[completed_array_num++] = data[head_factor];
		}
		for(int tail_factor = 0;tail_factor !=(data.Length - factor);tail_factor++)
		{
			before_array[completed_array_num++] = data[tail_factor];
		}
		
		for(int this_factor = 0;this_factor != data.Length;this_factor++)
		{
			before_array[this_factor] = (char)(before_array[this_factor] - DataTranscoding.FACTOR0);
		}
		
		data = new string(before_array);
		
		return data;
	}
	
	public string DataRandomEncryption(string data)
	{
		// The integer Range excludes its upper bound, so randomNum is 45 or 46. 45 selects
		// FACTOR0, which raises each character by 10, and 46 selects FACTOR1, which lowers it by
		// 13; (char)45 is '-', the marker that decryption tests.
		randomNum = UnityEngine.Random.Range(45,47);//45 == - | 46 == +
		factor = randomNum == 45? DataTranscoding.FACTOR0 :DataTranscoding.FACTOR1;
		
		char[] normal_array = new char[data.Length];
		
		for(int this_factor = 0;this_factor != data.Length;this_factor++)
		{
			normal_array[this_factor] = (char)(data[this_factor] - factor);
		}
		
		data = new string(normal_array);
		
		return data + ((char)randomNum).ToString();
	}
	
	public string DataRandomDecryption(string data)
	{
		// The last character is the marker: '-' restores with FACTOR0 and any other character with
		// FACTOR1, and the marker is dropped. Input must hold at least that character. With 45,
		// "abc" encrypts to "klm-" and decrypts back to "abc".
		factor = data[data.Length - 1] == '-' ? DataTranscoding.FACTOR0 :DataTranscoding.FACTOR1;
		
		char[] normal_array = new char[data.Length - 1];
		
		for(int this_factor = 0;this_factor != data.Length - 1;this_factor++)
		{
			normal_array[this_factor] = (char)(data[this_factor] + factor);
		}
		
		data = new string(normal_array);
		
		return data;
	}
}
