/// <summary>
/// 서버 요청이 실패한 뒤 할 일
/// </summary>
public delegate void ActionAfterFailed();
