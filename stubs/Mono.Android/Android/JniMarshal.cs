// Stand-in for the JNI marshal delegate types a generated Mono.Android binding names (normally generated with it):
// (JNIEnv*, jobject this[, arguments]) → result; Z bool, L object handle, F float, I int, V void.
using System;

public delegate bool _JniMarshal_PP_Z(IntPtr jnienv, IntPtr klass);
public delegate IntPtr _JniMarshal_PP_L(IntPtr jnienv, IntPtr klass);
public delegate void _JniMarshal_PP_V(IntPtr jnienv, IntPtr klass);
public delegate void _JniMarshal_PPL_V(IntPtr jnienv, IntPtr klass, IntPtr p0);
public delegate IntPtr _JniMarshal_PPZ_L(IntPtr jnienv, IntPtr klass, bool p0);
public delegate void _JniMarshal_PPF_V(IntPtr jnienv, IntPtr klass, float p0);
public delegate void _JniMarshal_PPI_V(IntPtr jnienv, IntPtr klass, int p0);
