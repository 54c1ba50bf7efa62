// Stand-in for the web view plugin's key codes (not shipped): Android's KeyEvent key code values, which WebViewObject.OnKeyDown takes.
public enum AndroidKeyCode
{
    NUM_0 = 7, NUM_1, NUM_2, NUM_3, NUM_4, NUM_5, NUM_6, NUM_7, NUM_8, NUM_9, STAR, POUND,
    CLEAR = 28, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, COMMA, PERIOD,
    SHIFT_LEFT = 59, SHIFT_RIGHT, TAB, SPACE,
    ENTER = 66, DEL, GRAVE, MINUS, EQUALS, LEFT_BRACKET, RIGHT_BRACKET, BACKSLASH, SEMICOLON, APOSTROPHE, SLASH, AT,
    PLUS = 81,
    ESCAPE = 111,
    MEDIA_PAUSE = 127,
}
