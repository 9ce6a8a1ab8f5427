/*
 * Receives a list of Type values through OnLoad.
 */
using System.Collections.Generic;
using System;

public interface ISavegameSerializeable {
	void OnLoad(List<Type> attributes);
}
