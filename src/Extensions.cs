/*
 * Extension methods that return a new array one element longer or shorter, leaving the source
 * array unchanged.
 */
using System.Collections.Generic;

public static class Extensions
{

	public static T[] AddItemToArray<T>(this T[] original, T itemToAdd) {
		T[] arrayNew = new T[original.Length + 1];
		
		for(int i = 0; i < original.Length; i++){
			arrayNew[i] = original[i];
		}
		
		arrayNew[arrayNew.Length-1] = itemToAdd;
		
		return arrayNew;
	}
	
	/// <summary>
	/// index must be from 0 to original.Length inclusive, or the copy reads past the source.
	/// Example: [a,b] with index 1 gives [a,x,b].
	/// </summary>
	public static T[] InsertItemToArray<T>(this T[] original, int index, T itemToAdd) {
		T[] arrayNew = new T[original.Length + 1];
		
		int j = 0;
		for(int i = 0; i <= original.Length; i++){
			
			if(i==index){
				arrayNew[i] = itemToAdd;
			}
			else{
				arrayNew[i] = original[j];
				j++;
			}
			
		}
		
		return arrayNew;
	}	
	
	/// <summary>
	/// Removes only the first match. When the copy index reaches the last slot with nothing found,
	/// the source array itself is returned.
	/// </summary>
	public static T[] RemoveItemFromArray<T>(this T[] original, T itemToRemove) {
		T[] arrayNew = new T[original.Length - 1];
		
		int j = 0;
		bool hasFoundItem = false;
		for(int i = 0; i < original.Length; i++) {
			if (hasFoundItem || !EqualityComparer<T>.Default.Equals(itemToRemove, original[i])) {
				if (!hasFoundItem && j == original.Length - 1) {
					//The item to remove was NOT found, so return the original array
					return original;
				}
				arrayNew[j] = original[i];
				j++;
			}
			else {
				hasFoundItem = true;
			}
		}

		return arrayNew;
	}
}
